// Stand-in for the bank's API gateway (Obverio.ApiGateway): its in-memory state, seeded from datos.json, and the work
// the endpoints share (sessions, the codes it "sends", movements, NIP, soft token, images, PDF, OCR and face stand-ins).
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

/// <summary>A refusal: with Estado 200 an Error/Message body, else an HTTP error carrying the gateway's text.</summary>
public sealed class Falla(string mensaje, int estado = 200) : Exception(mensaje)
{
    public int Estado { get; } = estado;
}

public sealed class Sesion
{
    public long IdCliente;
    public string Dispositivo;
    public DateTime Expira;
    public byte[] Secreto;
}

/// <summary>Reading the JSON state.</summary>
public static class J
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public static string S(this JsonNode n, string k)
    {
        var v = n?[k];
        return v == null ? null : v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
    }
    public static decimal Num(string s) => decimal.TryParse(s?.Replace(',', '.'), NumberStyles.Float, Inv, out var v) ? v : 0;
    public static decimal D(this JsonNode n, string k) => Num(n.S(k));
    public static long L(this JsonNode n, string k) => (long)n.D(k);
    public static bool B(this JsonNode n, string k) => n.S(k) is "true" or "1" or "True";
    public static JsonArray A(this JsonNode n, string k)
    {
        if (n[k] is not JsonArray a) n[k] = a = new JsonArray();
        return a;
    }
    public static IEnumerable<JsonObject> O(this JsonNode n, string k) => (n?[k] as JsonArray)?.OfType<JsonObject>() ?? [];
    public static JsonObject Por(this JsonNode n, string k, string campo, object valor) =>
        n.O(k).FirstOrDefault(o => string.Equals(o.S(campo), Convert.ToString(valor, Inv), StringComparison.OrdinalIgnoreCase));
    /// <summary>A copy without the given members (internal data).</summary>
    public static JsonObject Sin(this JsonNode n, params string[] quitar)
    {
        var o = n.DeepClone().AsObject();
        foreach (var k in quitar) o.Remove(k);
        return o;
    }
    /// <summary>A copy of the given members, "" where missing.</summary>
    public static JsonObject Tomar(this JsonNode n, params string[] campos)
    {
        var o = new JsonObject();
        foreach (var k in campos) o[k] = n?[k]?.DeepClone() ?? "";
        return o;
    }
    public static string Fecha(DateTime d) => d.ToString("s", Inv);
    public static DateTime Fecha(this JsonNode n, string k) => DateTime.TryParse(n.S(k), Inv, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;
    public static string Dinero(decimal m) => m.ToString("C", Estado.Mx);
    public static string Digitos(string s) => new((s ?? "").Where(char.IsDigit).ToArray());
}

public sealed class Estado
{
    public static readonly CultureInfo Mx = new("es-MX");
    public static readonly JsonNodeOptions Opc = new() { PropertyNameCaseInsensitive = true };
    public const int Umbral = 70; // face match: minimum similarity (%)
    public readonly JsonObject D;
    public readonly DateTime Arranque = DateTime.Now;
    public readonly object Candado = new();
    public readonly Dictionary<string, Sesion> Sesiones = new();
    /// <summary>Every SMS and e-mail it "sent" (also written to its log), so a person or a test can read the codes.</summary>
    public readonly List<string> Enviados = new();
    public readonly Dictionary<string, byte[]> Documentos = new();
    readonly Dictionary<string, (string Codigo, DateTime Expira)> codigos = new();
    readonly ILogger log;
    long sigId = 500000;

    public Estado(string archivo, ILogger log)
    {
        this.log = log;
        D = JsonNode.Parse(File.ReadAllText(archivo), Opc).AsObject();
        Preparar(D);
        foreach (var c in D.O("Clientes"))
        {
            foreach (var a in c.O("Cuentas")) Ajustar(c, a);
            foreach (var n in c.O("Notificaciones")) (n["ClienteId"], n["NotificacionId"], n["Estatus"]) = (c.L("IdCliente"), n.L("Id"), 1);
            foreach (var r in c.O("Destinatarios")) (r["IdCliente"], r["IsDefault"], r["Status"]) = (c.L("IdCliente"), 0, 1);
        }
        foreach (var (edo, i) in D.O("Estados").Select((o, i) => (o, i))) edo["clave_estado"] = (i + 1).ToString("D2");
        D["Nacionalidades"] = new JsonArray(D.O("Paises").Select((p, i) => (JsonNode)new JsonObject
            { ["pais"] = p.S("nombre_es"), ["id_pais"] = i + 1, ["id_nacionalidad"] = i + 1, ["nacionalidad"] = p.S("nacionalidad_es") }).ToArray());
    }

    /// <summary>Completes an account with the defaults of a new one ("CuentaNueva") and its owner's data.</summary>
    void Ajustar(JsonObject c, JsonObject a)
    {
        foreach (var (k, v) in D["CuentaNueva"].AsObject()) a[k] ??= v.DeepClone();
        (a["IdCliente"], a["NoCuenta4D"], a["NombreCliente"]) = (c.L("IdCliente"), a.S("NoCuenta")[^4..], $"{c.S("Nombre")} {c.S("ApellidoPaterno")}");
        foreach (var m in a.O("Movimientos"))
        {
            m["IdEstatus"] ??= 2;
            m["Estatus"] ??= "Liquidado";
            m["ClaveRastreo"] ??= "OBV" + m.S("IdTransaccion");
        }
    }

    // Seed dates are relative ("Hace": days ago) so the data never goes stale; "color:RRGGBB" becomes a base64 PNG.
    void Preparar(JsonNode n)
    {
        if (n is JsonArray a) foreach (var x in a) Preparar(x);
        if (n is not JsonObject o) return;
        foreach (var (k, v) in o.ToList())
            if (k == "Hace") { o.Remove(k); o["FechaAlta"] = J.Fecha(Arranque.AddDays(-(double)J.Num(v.ToJsonString()))); }
            else if (v is JsonValue && o.S(k) is { } s && s.StartsWith("color:")) o[k] = Convert.ToBase64String(Imagen(s[6..], 96, 96));
            else Preparar(v);
    }

    public long NuevoId() => ++sigId;
    public JsonObject Cliente(long id) => D.Por("Clientes", "IdCliente", id);
    public static string Tel(string s) { var d = J.Digitos(s); return d.Length > 10 ? d[^10..] : d; }
    static string Clave(string destino) => destino.Contains('@') || destino.Contains(':') ? destino.Trim().ToLowerInvariant() : Tel(destino);

    public void Enviar(string canal, string destino, string texto)
    {
        var m = $"[{canal} {destino}] {texto}";
        Enviados.Add(m);
        log.LogInformation("{Mensaje}", m);
    }

    /// <summary>Makes a 4-digit code, "sends" it (log) and keeps it 10 minutes for the destination (or the given key).</summary>
    public string NuevoCodigo(string canal, string destino, string motivo, string clave = null)
    {
        var c = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
        codigos[clave ?? Clave(destino)] = (c, DateTime.Now.AddMinutes(10));
        Enviar(canal, destino, $"Obverio: tu código de {motivo} es {c}. Vence en 10 minutos.");
        return c;
    }

    public bool UsarCodigo(string clave, string codigo)
    {
        var k = Clave(clave ?? "");
        if (!codigos.TryGetValue(k, out var c) || c.Expira < DateTime.Now || c.Codigo != codigo?.Trim()) return false;
        codigos.Remove(k);
        return true;
    }

    public Sesion NuevaSesion(long id, string dispositivo, out string token)
    {
        token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        return Sesiones[token] = new Sesion { IdCliente = id, Dispositivo = dispositivo, Expira = DateTime.Now.AddHours(12), Secreto = RandomNumberGenerator.GetBytes(20) };
    }

    /// <summary>6-digit soft token of a session for a 30-second step (TOTP).</summary>
    public static string Otp(Sesion s, long paso)
    {
        var h = HMACSHA1.HashData(s.Secreto, BitConverter.GetBytes(paso));
        int o = h[^1] & 15;
        return (((h[o] & 0x7f) << 24 | h[o + 1] << 16 | h[o + 2] << 8 | h[o + 3]) % 1000000).ToString("D6");
    }
    public static long Paso() => DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;

    public void VerificarNip(JsonObject c, string nip)
    {
        if (string.IsNullOrEmpty(c.S("Nip"))) throw new Falla("Aún no tienes un código de seguridad, créalo para continuar.");
        if (c.L("IntentosNip") >= 3) throw new Falla("Tu código de seguridad está bloqueado por intentos fallidos, restablécelo.");
        if (c.S("Nip") != nip?.Trim())
        {
            c["IntentosNip"] = c.L("IntentosNip") + 1;
            throw new Falla("El código de seguridad es incorrecto.");
        }
        c["IntentosNip"] = 0;
    }

    public static void Fondos(JsonObject cuenta, decimal total)
    {
        if (total <= 0) throw new Falla("El importe debe ser mayor a cero.");
        if (cuenta.D("SaldoAhorro") < total) throw new Falla("Saldo insuficiente para realizar la operación.");
    }

    /// <summary>Writes a movement (negative = charge) and moves the balance.</summary>
    public JsonObject Movimiento(JsonObject cuenta, decimal monto, string concepto, JsonObject detalle = null, string establecimiento = null)
    {
        if (monto < 0) Fondos(cuenta, -monto);
        var id = NuevoId();
        var m = new JsonObject
        {
            ["IdTransaccion"] = id, ["FechaAlta"] = J.Fecha(DateTime.Now), ["Concepto"] = concepto, ["Monto"] = monto,
            ["IdEstatus"] = 2, ["Estatus"] = "Liquidado", ["ClaveRastreo"] = $"OBV{DateTime.Now:yyyyMMdd}{id}",
            ["Establecimiento"] = establecimiento, ["Detalle"] = detalle
        };
        cuenta["SaldoAhorro"] = cuenta.D("SaldoAhorro") + monto;
        cuenta["FechaActualizacion"] = J.Fecha(DateTime.Now);
        cuenta.A("Movimientos").Add(m);
        return m;
    }

    public void Notificar(JsonObject c, string titulo, string mensaje)
    {
        var id = NuevoId();
        c.A("Notificaciones").Add(new JsonObject
        {
            ["Id"] = id, ["ClienteId"] = c.L("IdCliente"), ["NotificacionId"] = id, ["Estatus"] = 1, ["FechaAlta"] = J.Fecha(DateTime.Now),
            ["FechaActualizacion"] = J.Fecha(DateTime.Now), ["Titulo"] = titulo, ["Mensaje"] = mensaje, ["TipoCampana"] = 1
        });
    }

    /// <summary>Ends an enrolment: the customer can sign in and gets an account (the wallet card, or a new card).</summary>
    public void Completar(JsonObject c)
    {
        c["OnboardingCompleto"] = 1;
        c["PantallaOb"] = 5;
        var monedero = D.Por("Monederos", "Numero", c.S("Monedero"));
        var cta = new JsonObject
        {
            ["IdCuentaAhorro"] = NuevoId(), ["NoCuenta"] = monedero?.S("Numero") ?? Con(Luhn, "531512", 9), ["Clabe"] = Con(DigitoClabe, "646180", 11),
            ["SaldoAhorro"] = monedero?.D("Saldo") ?? 0, ["Movimientos"] = new JsonArray()
        };
        Ajustar(c, cta);
        c.A("Cuentas").Add(cta);
        Notificar(c, "Bienvenido a Obverio", "Tu registro se completó. Crea tu código de seguridad para operar.");
    }

    static string Con(Func<string, int> digito, string prefijo, int n)
    {
        var p = prefijo + string.Concat(Enumerable.Range(0, n).Select(_ => RandomNumberGenerator.GetInt32(10)));
        return p + digito(p);
    }
    /// <summary>Luhn check digit of a card number prefix.</summary>
    public static int Luhn(string p)
    {
        int s = 0;
        for (int i = 0; i < p.Length; i++) { int d = p[p.Length - 1 - i] - '0'; if (i % 2 == 0) { d *= 2; if (d > 9) d -= 9; } s += d; }
        return (10 - s % 10) % 10;
    }
    public static int DigitoClabe(string p)
    {
        int s = 0;
        for (int i = 0; i < 17; i++) s += (p[i] - '0') * new[] { 3, 7, 1 }[i % 3] % 10;
        return (10 - s % 10) % 10;
    }
    /// <summary>The bank of an 18-digit CLABE (check digit valid) or a 16-digit card (Luhn valid); null when invalid.</summary>
    public JsonObject BancoDe(string cuenta, string codigoBanco = null)
    {
        if (!cuenta.All(char.IsDigit)) return null;
        if (cuenta.Length == 18) return DigitoClabe(cuenta) == cuenta[17] - '0' ? D.Por("Bancos", "codigo", cuenta[..3]) : null;
        if (cuenta.Length != 16 || Luhn(cuenta[..15]) != cuenta[15] - '0') return null;
        return D.Por("Bancos", "codigo", codigoBanco) ?? D.Por("Bancos", "nombre", codigoBanco) ?? new JsonObject { ["nombre"] = "Tarjeta de débito", ["codigo"] = "" };
    }

    public static double Km(double la1, double lo1, double la2, double lo2)
    {
        double r(double g) => g * Math.PI / 180;
        var a = Math.Pow(Math.Sin(r(la2 - la1) / 2), 2) + Math.Cos(r(la1)) * Math.Cos(r(la2)) * Math.Pow(Math.Sin(r(lo2 - lo1) / 2), 2);
        return 12742 * Math.Asin(Math.Sqrt(a));
    }

    /// <summary>Image URLs in the data are "/img/…" on this server: made absolute for the caller.</summary>
    public static void Publicar(JsonNode n, string raiz)
    {
        if (n is JsonArray a) foreach (var x in a) Publicar(x, raiz);
        if (n is not JsonObject o) return;
        foreach (var (k, v) in o.ToList())
            if (v is JsonValue && o.S(k) is { } s && s.StartsWith("/img/")) o[k] = raiz + s;
            else Publicar(v, raiz);
    }

    // ---- images: a small PNG writer and reader ----
    /// <summary>A card-like PNG of the colour "RRGGBB" (darker towards the bottom).</summary>
    public static byte[] Imagen(string color, int w = 320, int h = 200)
    {
        var c = int.TryParse(color, NumberStyles.HexNumber, null, out var v) ? v : color.GetHashCode() & 0xFFFFFF;
        return Png(w, h, (x, y) => { var f = 1 - 0.35 * y / h; return ((byte)((c >> 16 & 255) * f), (byte)((c >> 8 & 255) * f), (byte)((c & 255) * f)); });
    }
    /// <summary>Bars drawn from the bits of a coupon folio.</summary>
    public static byte[] Barras(string texto)
    {
        var bits = Encoding.ASCII.GetBytes(texto).SelectMany(b => Enumerable.Range(0, 8).Select(i => (b >> (7 - i) & 1) == 1)).ToArray();
        return Png(bits.Length * 2 + 20, 60, (x, y) => x < 10 || x >= bits.Length * 2 + 10 || !bits[(x - 10) / 2] ? ((byte)255, (byte)255, (byte)255) : ((byte)0, (byte)0, (byte)0));
    }
    static byte[] Png(int w, int h, Func<int, int, (byte, byte, byte)> px)
    {
        var crudo = new MemoryStream();
        using (var z = new ZLibStream(crudo, CompressionLevel.Fastest, true))
            for (int y = 0; y < h; y++)
            {
                z.WriteByte(0);
                for (int x = 0; x < w; x++) { var (r, g, b) = px(x, y); z.Write([r, g, b]); }
            }
        var o = new MemoryStream();
        o.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        void Trozo(string t, byte[] d)
        {
            var td = Encoding.ASCII.GetBytes(t).Concat(d).ToArray();
            o.Write(BE(d.Length)); o.Write(td); o.Write(BE((int)Crc(td)));
        }
        Trozo("IHDR", [.. BE(w), .. BE(h), 8, 2, 0, 0, 0]);
        Trozo("IDAT", crudo.ToArray());
        Trozo("IEND", []);
        return o.ToArray();
    }
    static byte[] BE(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
    static uint Crc(byte[] d)
    {
        uint c = 0xFFFFFFFF;
        foreach (var b in d) { c ^= b; for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (uint)-(int)(c & 1)); }
        return ~c;
    }

    /// <summary>Mean brightness (0–255) of the 8×8 cells of a PNG (8-bit, not interlaced); null for other images.</summary>
    public static double[] Brillo(byte[] img)
    {
        try
        {
            if (img.Length < 33 || img[1] != 'P' || img[2] != 'N' || img[3] != 'G') return null;
            int w = 0, h = 0, bpp = 0;
            var idat = new MemoryStream();
            int E(int p) => img[p] << 24 | img[p + 1] << 16 | img[p + 2] << 8 | img[p + 3];
            for (int p = 8; p + 8 <= img.Length; p += 12 + E(p))
            {
                var t = Encoding.ASCII.GetString(img, p + 4, 4);
                if (t == "IHDR")
                {
                    (w, h) = (E(p + 8), E(p + 12));
                    if (img[p + 16] != 8 || img[p + 20] != 0) return null;
                    bpp = img[p + 17] switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
                }
                else if (t == "IDAT") idat.Write(img, p + 8, E(p));
            }
            if (bpp == 0 || w == 0 || h == 0) return null;
            idat.Position = 0;
            var datos = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(datos);
            var d = datos.ToArray();
            int fila = w * bpp;
            var (prev, cur) = (new byte[fila], new byte[fila]);
            var (suma, n) = (new double[64], new int[64]);
            for (int y = 0; y < h; y++)
            {
                int f = d[y * (fila + 1)];
                Array.Copy(d, y * (fila + 1) + 1, cur, 0, fila);
                for (int i = 0; i < fila; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    cur[i] += (byte)(f switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 });
                }
                for (int x = 0; x < w; x++)
                {
                    double v = bpp < 3 ? cur[x * bpp] : 0.299 * cur[x * bpp] + 0.587 * cur[x * bpp + 1] + 0.114 * cur[x * bpp + 2];
                    int k = y * 8 / h * 8 + x * 8 / w;
                    suma[k] += v; n[k]++;
                }
                (prev, cur) = (cur, prev);
            }
            return suma.Select((s, k) => n[k] == 0 ? 0 : s / n[k]).ToArray();
        }
        catch (Exception) { return null; }
    }

    /// <summary>A document photo is legible unless empty, or (PNG) too dark or too bright.</summary>
    public static bool Legible(byte[] img) => img is { Length: > 16 } && (Brillo(img) is not { } g || g.Average() is > 40 and < 225);

    /// <summary>Face match stand-in, 0–100: PNGs compare their 8×8 brightness fingerprints (average hash),
    /// other images the histograms of their bytes.</summary>
    public static int Similitud(byte[] a, byte[] b)
    {
        if (a == null || b == null) return 0;
        if (Brillo(a) is { } ga && Brillo(b) is { } gb)
        {
            bool[] H(double[] g) => g.Select(v => v > g.Average()).ToArray();
            return (int)Math.Round(100.0 * H(ga).Zip(H(gb)).Count(p => p.First == p.Second) / 64);
        }
        double[] Hist(byte[] x) { var r = new double[16]; foreach (var v in x) r[v >> 4]++; return r.Select(v => v / x.Length).ToArray(); }
        return (int)Math.Round(100 * (1 - Hist(a).Zip(Hist(b)).Sum(p => Math.Abs(p.First - p.Second)) / 2));
    }

    static readonly string[] Nombres = ["JUAN CARLOS", "MARIA FERNANDA", "LUIS ALBERTO", "ANA SOFIA", "JOSE MANUEL", "DIANA LAURA", "MIGUEL ANGEL", "PAOLA ANDREA"];
    static readonly string[] Apellidos = ["HERNANDEZ", "GARCIA", "MARTINEZ", "LOPEZ", "GONZALEZ", "PEREZ", "RODRIGUEZ", "SANCHEZ", "RAMIREZ", "TORRES", "FLORES", "RIVERA"];
    static readonly string[] Calles = ["AV INSURGENTES SUR", "CALLE MORELOS", "AV JUAREZ", "CALLE HIDALGO", "AV REFORMA"];

    /// <summary>OCR stand-in: the identity printed on a document, computed from the image's bytes (same image, same data).</summary>
    public JsonObject Identidad(byte[] img)
    {
        var h = SHA256.HashData(img);
        var sexo = h[0] % 2 == 0 ? "H" : "M";
        var nombre = Nombres[h[1] % 4 * 2 + (sexo == "H" ? 0 : 1)];
        var (pat, mat) = (Apellidos[h[2] % 12], Apellidos[h[3] % 12]);
        var nac = new DateTime(1960 + h[4] % 40, 1 + h[5] % 12, 1 + h[6] % 28);
        var cps = D.O("CodigosPostales").ToList();
        var cp = cps[h[7] % cps.Count];
        var edo = D.Por("Estados", "d_estado", cp.S("Estado"));
        char Voc(string s) => s.Skip(1).FirstOrDefault(ch => "AEIOU".Contains(ch), 'X');
        char Con(string s) => s.Skip(1).FirstOrDefault(ch => !"AEIOU ".Contains(ch), 'X');
        var curp = $"{pat[0]}{Voc(pat)}{mat[0]}{nombre[0]}{nac:yyMMdd}{sexo}{edo?.S("Curp") ?? "DF"}{Con(pat)}{Con(mat)}{Con(nombre)}{(nac.Year < 2000 ? '0' : 'A')}{h[8] % 10}";
        var cols = cp["Colonias"].AsArray();
        return new JsonObject
        {
            ["Nombre"] = nombre, ["ApellidoPaterno"] = pat, ["ApellidoMaterno"] = mat, ["Curp"] = curp,
            ["ClaveElector"] = $"{pat[..2]}{mat[..2]}{nombre[..2]}{nac:yyMMdd}{edo?.S("clave_estado") ?? "09"}{sexo}{h[9] % 1000:D3}",
            ["FechaNacimiento"] = nac.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), ["Sexo"] = sexo, ["Pais"] = "MEXICO",
            ["Calle"] = $"{Calles[h[10] % Calles.Length]} {h[11] % 300 + 1}", ["Colonia"] = cols[h[12] % cols.Count]!.ToString(),
            ["AlcaldiaMunicipio"] = cp.S("Municipio"), ["Cp"] = cp.S("cp"), ["Estado"] = cp.S("Estado"),
            ["Numero"] = string.Concat(h.Skip(13).Take(13).Select(b => b % 10))
        };
    }

    /// <summary>A one-page PDF with the given text lines (Helvetica, Latin-1).</summary>
    public static byte[] Pdf(IEnumerable<string> lineas)
    {
        var enc = Encoding.Latin1;
        var t = new StringBuilder("BT /F1 9 Tf 40 800 Td 13 TL\n");
        foreach (var l in lineas.Take(58)) t.Append('(').Append(l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
        var contenido = t.Append("ET").ToString();
        string[] objs =
        [
            "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {enc.GetByteCount(contenido)} >>\nstream\n{contenido}\nendstream"
        ];
        var o = new MemoryStream();
        void W(string s) => o.Write(enc.GetBytes(s));
        W("%PDF-1.4\n");
        var pos = new List<long>();
        for (int i = 0; i < objs.Length; i++) { pos.Add(o.Position); W($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
        var xref = o.Position;
        W($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var p in pos) W($"{p:D10} 00000 n \n");
        W($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return o.ToArray();
    }
}
