// Stand-in for the bank's API gateway: home, accounts, movements, receipts, statements, SPEI transfers, QR and push
// authorisations, withdrawals, recipients, card lock, location records, service payments and images.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class Rutas
{
    static JsonObject Vista(JsonObject cuenta)
    {
        var o = cuenta.Sin("Movimientos");
        o["FechaActualizacion"] = J.Fecha(DateTime.Now);
        return o;
    }
    static JsonObject Mov(JsonNode m) => m.Sin("Detalle");
    static IEnumerable<JsonObject> Recientes(JsonObject cuenta) => cuenta.O("Movimientos").OrderByDescending(m => m.Fecha("FechaAlta"));
    static string Oculta(string n) => n?.Length > 4 ? "****" + n[^4..] : n ?? "";

    JsonObject MedioPago(JsonObject cuenta, long id, bool retiro)
    {
        var g = e.D.O("MediosPagoAgrupado").FirstOrDefault(g => g.O("MediosPago").Any(m => m.L("IdMedioPago") == id))
            ?? throw new Falla("El medio de pago no existe.");
        if ((g.L("IdMedioPagoGroup") == 5) != retiro || !g["Productos"].AsArray().Any(p => (long)p == cuenta.L("IdProductoAhorroEmpresa")))
            throw new Falla("El medio de pago no está disponible para esta cuenta.");
        return g.Por("MediosPago", "IdMedioPago", id);
    }
    static decimal Comision(JsonObject medio, decimal importe) =>
        Math.Round(medio.L("TipoComision") switch { 1 => medio.D("ValorComision"), 2 => medio.D("ValorComision") / 100 * importe, _ => 0 }, 2);
    static void Activa(JsonObject cuenta)
    {
        if (cuenta.L("EstatusTarjeta") != 1) throw new Falla("La tarjeta está bloqueada; desbloquéala para operar.");
    }

    /// <summary>The account (any customer's) whose CLABE or card number this is.</summary>
    JsonObject CuentaDe(string numero) => Clientes.SelectMany(c => c.O("Cuentas")).FirstOrDefault(a => a.S("Clabe") == numero || a.S("NoCuenta") == numero);

    /// <summary>A pending QR (Tipo 0) or push (Tipo 1) authorisation from the data, charged to the customer's first account.</summary>
    object Autorizar(Peticion x, long tipo)
    {
        x.Propio(x.B.L("IdUser"));
        var a = e.D.O("Autorizaciones").FirstOrDefault(a => Igual(a.S("Codigo"), x.B.S("Codigo")) && a.L("Tipo") == tipo)
            ?? throw new Falla(tipo == 0 ? "El código QR no es válido." : "La autorización no existe.");
        if (a.S("Estatus") != "Pendiente") throw new Falla("La operación ya fue procesada.");
        if (e.Arranque.AddDays((double)a.D("VenceDias")) < DateTime.Now) throw new Falla("La autorización ha expirado.");
        if (tipo == 1 && a.L("IdCliente") != x.Id) throw new Falla("La autorización no corresponde a tu usuario.", 403);
        var cta = x.C.O("Cuentas").FirstOrDefault() ?? throw new Falla("No tienes cuentas para realizar el pago.");
        Activa(cta);
        var m = e.Movimiento(cta, -a.D("Monto"), $"{a.S("Concepto")} - {a.S("Comercio")}",
            new JsonObject { ["Tipo"] = tipo == 0 ? "QR" : "PUSH", ["Beneficiario"] = a.S("Comercio"), ["Concepto"] = a.S("Concepto"), ["Latitud"] = x.B.S("Latitud"), ["Longitud"] = x.B.S("Longitud"), ["Ip"] = x.B.S("DeviceIp") },
            a.S("Imagen"));
        (a["Estatus"], a["IdCliente"], a["IdTransaccion"]) = ("Autorizada", x.Id, m.L("IdTransaccion"));
        return Ok(null, $"Se autorizó el pago de {J.Dinero(a.D("Monto"))} a {a.S("Comercio")}.");
    }

    void Cuentas()
    {
        M("GET", "api/v1/Inicio/inicio", OtroDispositivo, x =>
        {
            x.Propio(x.QL("idCliente"));
            var c = x.C;
            var m = e.D.Por("Membresias", "Id", c.L("IdMembresia"))?.Sin("SegurosLista", "AsistenciasLista", "BeneficiosLista", "Cupones")
                ?? new JsonObject { ["Id"] = 0, ["Numero"] = "0", ["Nombre"] = "" };
            if (c.S("NumeroMembresia") != null) m["Numero"] = c.S("NumeroMembresia");
            return new
            {
                IdCliente = x.Id, NombreCliente = c.S("Nombre"), ApellidoPaternoCliente = c.S("ApellidoPaterno"), ApellidoMaternoCliente = c.S("ApellidoMaterno"),
                NombreCompletoCliente = NombreCompleto(c), TelefonoCliente = c.S("Telefono"), IdEmpresa = c.L("IdEmpresa"), FechaUltimoInicioSesion = c.S("UltimoInicio"),
                CuentasAhorro = c.O("Cuentas").Select(Vista), Descuentos = Cercanos(x, x.QD("latitud"), x.QD("longitud"), 0, 30).Take(5), Membresia = m,
                mostrarTarjetaLabel = c.O("Cuentas").Any(a => a.L("EstatusTarjeta") != 1),
                isSameDevice = x.Q("idDispositivo") == c.S("Dispositivo") && x.S.Dispositivo == c.S("Dispositivo")
            };
        });

        M("GET", "api/v1/cuenta/detallecuenta", Token, x =>
        {
            var cta = x.Cuenta(x.QL("idCuenta"));
            return new { Saldo = cta.D("SaldoAhorro"), FechaActualizacion = J.Fecha(DateTime.Now), Movimientos = Recientes(cta).Take(10).Select(Mov) };
        });
        M("GET", "api/v1/Movimiento", Token, x =>
        {
            var (cta, q) = (x.Cuenta(x.QL("id")), Plano(x.Q("busqueda")));
            var reg = (int)Math.Clamp(x.QL("registros"), 1, 100);
            return Recientes(cta).Where(m => q == "" || Plano(m.S("Concepto")).Contains(q) || m.S("ClaveRastreo").Contains(q, StringComparison.OrdinalIgnoreCase))
                .Skip((int)(Math.Max(1, x.QL("pagina")) - 1) * reg).Take(reg).Select(Mov);
        });
        M("POST", "api/v1/Movimiento/comprobante", Token, x =>
        {
            var cta = x.Cuenta(x.QL("id_cuenta_ahorro"));
            var m = cta.Por("Movimientos", "IdTransaccion", x.QL("id_transaccion")) ?? throw new Falla("El movimiento no existe.", 404);
            var (d, cargo, emisor) = (m["Detalle"] ?? new JsonObject(), m.D("Monto") < 0, e.D["Emisor"]);
            var (propia, otra) = (cta.S("Clabe"), (cargo ? d.S("Cuenta") : d.S("CuentaOrdenante")) ?? "");
            return new
            {
                Resumen = new
                {
                    Descripcion = m.S("Concepto"), Monto = Math.Abs(m.D("Monto")), Tipo = cargo ? "Cargo" : "Abono", Fecha = m.S("FechaAlta"), Estatus = m.S("Estatus"),
                    Concepto = d.S("Concepto") ?? m.S("Concepto"), ClaveRastreo = m.S("ClaveRastreo"), NoReferencia = d.S("Referencia") ?? "",
                    ValidarTransferencia = d.S("Tipo") == "SPEI" ? emisor.S("ValidarTransferencia") : "", FolioAutorizacion = m.S("IdTransaccion")
                },
                Zensarix = emisor.Sin("ValidarTransferencia"),
                Ordenante = new
                {
                    Nombre = cargo ? NombreCompleto(x.C) : d.S("Ordenante") ?? "", CuentaEje = cargo ? propia : otra, Clabe = cargo ? propia : otra, MedioPago = d.S("MedioPago") ?? "",
                    NoTarjeta = cargo ? Oculta(cta.S("NoCuenta")) : "", Institucion = cargo ? emisor.S("Nombre") : d.S("BancoOrdenante") ?? "", ReferenciaOrdenante = d.S("Referencia") ?? ""
                },
                Beneficiario = new
                {
                    Nombre = cargo ? d.S("Beneficiario") ?? "" : NombreCompleto(x.C), Comercio = d.S("Tipo") is "QR" or "PUSH" or "SERVICIO" ? d.S("Beneficiario") : "",
                    CuentaEje = cargo ? otra : propia, CuentaDestino = cargo ? otra : propia, MedioPago = d.S("MedioPago") ?? "", Institucion = cargo ? d.S("Banco") ?? "" : emisor.S("Nombre")
                },
                Operador = new { Nombre = emisor.S("Nombre") }, Autorizador = new { Nombre = emisor.S("Nombre") },
                TituloComprobante = new { TituloComprobante1 = "Comprobante de operación", TituloComprobante2 = m.S("Concepto") },
                Adicionales = new { IdMedioPago = d.L("IdMedioPago"), TipoMovimiento = cargo ? 1 : 2 }
            };
        });
        M("GET", "api/v1/cuenta/estadocuentameses", Token, x =>
        {
            var inicioMes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            return x.Cuenta(x.QL("idCuentaAhorro")).O("Movimientos").Select(m => m.Fecha("FechaAlta")).Where(f => f < inicioMes)
                .Select(f => new DateTime(f.Year, f.Month, 1)).Distinct().OrderByDescending(f => f)
                .Select(f => new { Etiqueta = Estado.Mx.TextInfo.ToTitleCase(f.ToString("MMMM yyyy", Estado.Mx)), Fecha = f.ToString("yyyy-MM") });
        });
        M("GET", "api/v1/cuenta/estadodecuenta", Token, x =>
        {
            var cta = x.Cuenta(x.QL("id_cuenta"));
            try { e.VerificarNip(x.C, x.Q("codigo_seguridad")); }
            catch (Falla n) { throw new Falla(n.Message, 403); }
            var paso = Estado.Paso();
            if (x.Q("soft_token") != Estado.Otp(x.S, paso) && x.Q("soft_token") != Estado.Otp(x.S, paso - 1)) throw new Falla("El token OTP es incorrecto o ha expirado.", 403);
            var f = x.Q("Fecha");
            if (!DateTime.TryParseExact(f, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var ini) && !DateTime.TryParse(f, Estado.Mx, DateTimeStyles.None, out ini))
                throw new Falla("El periodo no es válido.", 400);
            (ini, var fin) = (new DateTime(ini.Year, ini.Month, 1), new DateTime(ini.Year, ini.Month, 1).AddMonths(1));
            var movs = cta.O("Movimientos").Where(m => m.Fecha("FechaAlta") >= ini && m.Fecha("FechaAlta") < fin).OrderBy(m => m.Fecha("FechaAlta")).ToList();
            var saldoFinal = cta.D("SaldoAhorro") - cta.O("Movimientos").Where(m => m.Fecha("FechaAlta") >= fin).Sum(m => m.D("Monto"));
            var lineas = new List<string>
            {
                e.D["Emisor"].S("Nombre"), $"Estado de cuenta - {Estado.Mx.TextInfo.ToTitleCase(ini.ToString("MMMM yyyy", Estado.Mx))}", "",
                $"Cliente: {NombreCompleto(x.C)}", $"Cuenta: {Oculta(cta.S("NoCuenta"))}   CLABE: {cta.S("Clabe")}",
                $"Saldo inicial: {J.Dinero(saldoFinal - movs.Sum(m => m.D("Monto")))}", ""
            };
            lineas.AddRange(movs.Select(m => $"{m.Fecha("FechaAlta"):dd/MM/yyyy HH:mm}  {m.S("Concepto"),-60}  {J.Dinero(m.D("Monto")),14}  {m.S("ClaveRastreo")}"));
            lineas.AddRange(["", $"Abonos: {J.Dinero(movs.Where(m => m.D("Monto") > 0).Sum(m => m.D("Monto")))}   Cargos: {J.Dinero(-movs.Where(m => m.D("Monto") < 0).Sum(m => m.D("Monto")))}", $"Saldo final: {J.Dinero(saldoFinal)}"]);
            return Results.File(Estado.Pdf(lineas), "application/pdf", $"EstadoCuenta_{ini:yyyyMM}.pdf");
        });

        IEnumerable<JsonObject> Grupos(Peticion x) => e.D.O("MediosPagoAgrupado").Where(g => g["Productos"].AsArray().Any(p => (long)p == x.QL("idProductoAhorroEmpresa")));
        M("GET", "api/v1/spei/MediosPagoAgrupado", Token, x => Grupos(x).Select(g => g.Sin("Productos")));
        M("GET", "api/v1/spei/recibir", Token, x =>
        {
            var cta = x.Cuenta(x.QL("idCuentaAhorro"));
            return new[] { new { IdMedioPago = 1, Nombre = "CLABE interbancaria", Numero = cta.S("Clabe"), TipoComision = 0, ValorComision = "0" }, new { IdMedioPago = 0, Nombre = "Número de tarjeta", Numero = cta.S("NoCuenta"), TipoComision = 0, ValorComision = "0" } };
        });
        M("POST", "api/v1/spei", Token, x =>
        {
            var b = x.B;
            x.Propio(b.L("IdUsuario"));
            var cta = x.Cuenta(b.L("IdCuentaOrigen"));
            e.VerificarNip(x.C, b.S("CodigoSeguridad"));
            var medio = MedioPago(cta, b.L("IdMedioPago"), false);
            var destino = J.Digitos(b.S("CuentaDestino"));
            var banco = e.BancoDe(destino, b.S("CodigoBanco")) ?? throw new Falla("La cuenta destino no es una CLABE o tarjeta válida.");
            if (destino == cta.S("Clabe") || destino == cta.S("NoCuenta")) throw new Falla("La cuenta destino es la misma cuenta de origen.");
            var (importe, concepto) = (Math.Round(b.D("Importe"), 2), b.S("Concepto")?.Trim() ?? "");
            if (concepto == "") throw new Falla("Escribe el concepto de la transferencia.");
            var comision = Comision(medio, importe);
            Estado.Fondos(cta, importe + comision);
            var nombre = b.S("NombreBeneficiario")?.Trim() ?? "";
            var d = new JsonObject { ["Tipo"] = "SPEI", ["Beneficiario"] = nombre, ["Cuenta"] = destino, ["Banco"] = banco.S("nombre"), ["Concepto"] = concepto, ["Referencia"] = b.S("NumeroReferencia") ?? "", ["MedioPago"] = medio.S("Nombre"), ["IdMedioPago"] = medio.L("IdMedioPago") };
            var m = e.Movimiento(cta, -importe, $"SPEI enviado - {concepto}", d);
            if (comision > 0) e.Movimiento(cta, -comision, $"Comisión {medio.S("Nombre")}");
            if (CuentaDe(destino) is { } otra)
            {
                var duenio = e.Cliente(otra.L("IdCliente"));
                e.Movimiento(otra, importe, $"SPEI recibido - {concepto}", new JsonObject { ["Tipo"] = "SPEI", ["Ordenante"] = NombreCompleto(x.C), ["CuentaOrdenante"] = cta.S("Clabe"), ["BancoOrdenante"] = e.D["Emisor"].S("Nombre"), ["Concepto"] = concepto, ["Referencia"] = b.S("NumeroReferencia") ?? "" });
                e.Notificar(duenio, "Recibiste una transferencia", $"{NombreCompleto(x.C)} te envió {J.Dinero(importe)}: {concepto}.");
            }
            if (b.B("GuardarCuentaDestino") && !x.C.O("Destinatarios").Any(r => r.S("Clabe") == destino)) Destinatario(x.C, banco, destino, nombre);
            return Ok(new { IdTransaccion = m.L("IdTransaccion"), ClaveRastreo = m.S("ClaveRastreo"), Comision = comision, Saldo = cta.D("SaldoAhorro") }, "Transferencia enviada.");
        });
        M("POST", "api/v1/spei/speiqr", Token, x => Autorizar(x, 0));
        M("POST", "api/v1/spei/speipush", Token, x => Autorizar(x, 1));
        M("POST", "api/v1/spei/dapp", Token, x =>
        {
            var b = x.B;
            x.Propio(b.L("IdCliente"));
            var cta = x.Cuenta(b.L("IdCuentaAhorro"));
            e.VerificarNip(x.C, b.S("CodigoSeguridad"));
            Activa(cta);
            var medio = MedioPago(cta, e.D.Por("MediosPagoAgrupado", "IdMedioPagoGroup", 5).O("MediosPago").First().L("IdMedioPago"), true);
            var importe = b.D("Importe");
            var hoy = cta.O("Movimientos").Where(m => m["Detalle"]?.S("Tipo") == "RETIRO" && m.Fecha("FechaAlta").Date == DateTime.Today).Sum(m => -m.D("Monto"));
            if (importe + hoy > 6000) throw new Falla($"El monto máximo por día es de: {J.Dinero(6000)}; hoy puedes retirar {J.Dinero(6000 - hoy)}.");
            var tel = Estado.Tel(b.S("Telefono"));
            if (tel.Length != 10) throw new Falla("El teléfono debe tener 10 dígitos.");
            var comision = Comision(medio, importe);
            Estado.Fondos(cta, importe + comision);
            var codigo = string.Concat(Enumerable.Range(0, 12).Select(_ => System.Security.Cryptography.RandomNumberGenerator.GetInt32(10)));
            var m = e.Movimiento(cta, -importe, b.S("Concepto") ?? "Retiro autoservicio", new JsonObject { ["Tipo"] = "RETIRO", ["Beneficiario"] = NombreCompleto(x.C), ["Concepto"] = "Retiro sin tarjeta", ["Referencia"] = codigo, ["MedioPago"] = medio.S("Nombre"), ["IdMedioPago"] = medio.L("IdMedioPago") });
            if (comision > 0) e.Movimiento(cta, -comision, $"Comisión {medio.S("Nombre")}");
            var texto = $"Obverio: tu código de retiro por {J.Dinero(importe)} es {codigo}. Preséntalo en {medio.S("Negocio")} antes de 24 horas.";
            e.Enviar("SMS", tel, texto);
            if (b.S("Email")?.Contains('@') == true) e.Enviar("E-mail", b.S("Email"), texto);
            return new
            {
                Error = false, Message = "Retiro generado.",
                Result = new { Monto = J.Dinero(importe), ComisionMsj = $"Comisión: {J.Dinero(comision)}", Codigo = codigo, Referencia = codigo, Negocio = medio.S("Negocio"), UrlNegocio = medio.S("Imagen"), InfoCashout = $"Presenta el código en {medio.S("Negocio")}. Vence en 24 horas.", Vigencia = J.Fecha(DateTime.Now.AddHours(24)), IdTransaccion = m.L("IdTransaccion") }
            };
        });

        M("GET", "api/v1/destinatario/lista", Token, x => x.C.O("Destinatarios"));
        M("DELETE", "api/v1/destinatario/eliminar", Token, x =>
        {
            var r = x.C.Por("Destinatarios", "IdDestinatario", x.QL("id")) ?? throw new Falla("El destinatario no existe.");
            x.C["Destinatarios"].AsArray().Remove(r);
            return Ok(null, "Destinatario eliminado.");
        });

        M("POST", "api/v1/tarjeta/bloqueotarjeta", Token, x =>
        {
            var cta = x.C.Por("Cuentas", "NoCuenta", J.Digitos(x.B.S("NumeroTarjeta"))) ?? throw new Falla("La tarjeta no existe.");
            e.VerificarNip(x.C, x.B.S("Nip"));
            var estatus = x.B.L("Estatus");
            if (estatus is not (1 or 2)) throw new Falla("El estatus solicitado no es válido.");
            if (cta.L("EstatusTarjeta") == estatus) throw new Falla(estatus == 2 ? "La tarjeta ya está bloqueada." : "La tarjeta ya está desbloqueada.");
            cta["EstatusTarjeta"] = estatus;
            return new { Error = false, Message = estatus == 2 ? "Tarjeta bloqueada." : "Tarjeta desbloqueada." };
        });
        M("POST", "api/v1/geolocalizacion/geolocalizacion", Token, x =>
        {
            if (!double.TryParse(x.B.S("Latitud")?.Replace(',', '.'), CultureInfo.InvariantCulture, out _) || !double.TryParse(x.B.S("Longitud")?.Replace(',', '.'), CultureInfo.InvariantCulture, out _))
                throw new Falla("No se recibió una ubicación válida.");
            var u = x.C.A("Ubicaciones");
            u.Add(x.B.Tomar("Latitud", "Longitud", "Ubicacion", "Operacion", "Id_dispositivo", "Numero_cuenta", "Id_operacion"));
            if (u.Count > 50) u.RemoveAt(0);
            return new { Error = false, Message = "Ubicación registrada." };
        });

        M("GET", "api/v1/PagoServicio/servicio", Token, x => e.D.O("Servicios").Select(s => s.Sin("Ayuda")));
        M("GET", "api/v1/PagoServicio/recurrentes", Token, x =>
        {
            var cta = x.Cuenta(x.QL("idCuentaAhorro"));
            return x.C.O("Recurrentes").Where(r => r.L("IdCuentaAhorro") == cta.L("IdCuentaAhorro"));
        });
        M("GET", "api/v1/PagoServicio/ayuda", Token, x =>
            e.D.O("Servicios").Where(s => Igual(s.S("Nombre"), x.Q("servicio")) && s["Ayuda"] != null).Select(s => new { Imagen = s.S("Ayuda") }));
        M("POST", "api/v1/PagoServicio/pagofrecuente", Token, x =>
        {
            var b = x.B;
            x.Propio(b.L("IdCliente"));
            var cta = x.Cuenta(b.L("IdCuentaAhorro"));
            e.VerificarNip(x.C, b.S("CodigoSeguridad"));
            var (s, p) = Producto(b);
            var r = x.C.O("Recurrentes").FirstOrDefault(r => r.L("IdCuentaAhorro") == cta.L("IdCuentaAhorro") && r.S("Servicio") == s.S("Nombre"));
            if (r == null) x.C.A("Recurrentes").Add(r = new JsonObject { ["IdCuentaAhorro"] = cta.L("IdCuentaAhorro"), ["Servicio"] = s.S("Nombre"), ["Nombre"] = s.S("Nombre"), ["Paquetes"] = new JsonArray() });
            if (r.O("Paquetes").Any(q => q.L("IdProducto") == p.L("Id") && q.S("Referencia") == b.S("Referencia"))) throw new Falla("Este servicio ya está en tus pagos frecuentes.");
            r.A("Paquetes").Add(new JsonObject
            {
                ["IdServicio"] = s.L("Id"), ["IdProducto"] = p.L("Id"), ["Servicio"] = s.S("Nombre"), ["Producto"] = p.S("Nombre"), ["TipoFront"] = p.S("IdTipoFront"), ["TipoReferencia"] = p.S("TipoReferencia"),
                ["ComisionProveedor"] = p.D("ComisionProveedor"), ["MontoComision"] = p.D("ComisionProveedor"), ["MontoCobro"] = p.D("Monto") > 0 ? p.D("Monto") : b.D("MontoCobro"), ["Referencia"] = b.S("Referencia"), ["Telefono"] = b.S("Telefono")
            });
            return new { Error = false, Message = "Servicio guardado en tus pagos frecuentes." };
        });
        M("POST", "api/v1/PagoServicio/pago", Token, x =>
        {
            var b = x.B;
            try
            {
                x.Propio(b.L("IdCliente"));
                var cta = x.C.Por("Cuentas", "NoCuenta", b.S("CuentaAhorro")) ?? throw new Falla("La cuenta de cargo no existe.");
                e.VerificarNip(x.C, b.S("CodigoSeguridad"));
                var (s, p) = Producto(b);
                var recarga = p.S("IdTipoFront") == "1";
                var referencia = (recarga ? Estado.Tel(b.S("Telefono")) : b.S("Referencia"))?.Trim() ?? "";
                if (recarga ? referencia.Length != 10 : referencia.Length < 4) throw new Falla(recarga ? "El teléfono debe tener 10 dígitos." : "La referencia no es válida.");
                var monto = p.D("Monto") > 0 ? p.D("Monto") : Math.Round(b.D("MontoCobro"), 2);
                var comision = p.D("ComisionProveedor");
                Estado.Fondos(cta, monto + comision);
                var m = e.Movimiento(cta, -monto, $"Pago {s.S("Nombre")} - {p.S("Nombre")}", new JsonObject { ["Tipo"] = "SERVICIO", ["Beneficiario"] = s.S("Nombre"), ["Concepto"] = b.S("Concepto") ?? p.S("Nombre"), ["Referencia"] = referencia });
                if (comision > 0) e.Movimiento(cta, -comision, $"Comisión pago {s.S("Nombre")}");
                return Ok(new
                {
                    error = false, message = "Pago realizado.", Fecha = m.S("FechaAlta"), Servicio = s.S("Nombre"), Producto = p.S("Nombre"), Concepto = b.S("Concepto") ?? p.S("Nombre"),
                    ClaveRastreo = m.S("ClaveRastreo"), Referencia = referencia, Folio = m.S("IdTransaccion"), Telefono = b.S("Telefono") ?? "", MontoTotal = monto + comision, IdTransaccion = m.L("IdTransaccion")
                }, "Pago realizado.");
            }
            // A refused payment is a receipt with error/message, as the app reads it.
            catch (Falla f) when (f.Estado == 200) { return Ok(new { error = true, message = f.Message }, f.Message); }
        });

        M("GET", "img/{nombre}", Libre, x =>
        {
            var n = Path.GetFileNameWithoutExtension(x.H.GetRouteValue("nombre")?.ToString() ?? "");
            return Results.File(Estado.Imagen(n[(n.LastIndexOf('-') + 1)..]), "image/png");
        });
    }

    (JsonObject Servicio, JsonObject Producto) Producto(JsonNode b)
    {
        var s = e.D.Por("Servicios", "Id", b.L("IdServicio")) ?? throw new Falla("El servicio no existe.");
        return (s, s.Por("Productos", "Id", b.L("IdProducto")) ?? throw new Falla("El producto no existe."));
    }

    JsonObject Destinatario(JsonObject c, JsonObject banco, string cuenta, string alias)
    {
        var r = new JsonObject
        {
            ["IdDestinatario"] = e.NuevoId(), ["IdCliente"] = c.L("IdCliente"), ["Alias"] = alias?.Trim() ?? "", ["Clabe"] = cuenta, ["NBanco"] = banco.S("codigo"),
            ["NumeroTarjeta"] = cuenta.Length == 16 ? cuenta : "", ["NombreBeneficiario"] = alias?.Trim() ?? "", ["RfcBeneficiario"] = "", ["EmailBeneficiario"] = "",
            ["Tipo"] = cuenta.Length == 18 ? 1 : 2, ["IsDefault"] = 0, ["Status"] = 1, ["FechaAlta"] = J.Fecha(DateTime.Now), ["FechaActualizacion"] = J.Fecha(DateTime.Now)
        };
        c.A("Destinatarios").Add(r);
        return r;
    }
}
