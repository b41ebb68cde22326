// Stand-in for the bank's API gateway: sign-in, password recovery, security code (NIP), enrolment (onboarding,
// registro, OCR, face match), profile and catalogue endpoints.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class Rutas
{
    static bool Igual(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    IEnumerable<JsonObject> Clientes => e.D.O("Clientes");
    JsonObject Completo(Func<JsonObject, bool> es) => Clientes.FirstOrDefault(c => c.L("OnboardingCompleto") == 1 && es(c));
    static string NombreCompleto(JsonObject c) => $"{c.S("Nombre")} {c.S("ApellidoPaterno")} {c.S("ApellidoMaterno")}".Trim();

    /// <summary>Personal data is open during enrolment; a customer's only to that customer's session.</summary>
    JsonObject Visible(Peticion x, long id)
    {
        var c = e.Cliente(id) ?? throw new Falla("El cliente no existe.", 404);
        if (c.L("OnboardingCompleto") == 1 && x.C != c) throw new Falla("Acceso denegado a los datos del cliente.", x.C == null ? 401 : 403);
        return c;
    }

    void Acceso()
    {
        M("POST", "api/v1/authenticate/login", Libre, x =>
        {
            var u = x.B.S("Usuario") ?? "";
            var c = Completo(c => u.Contains('@') ? Igual(c.S("Email"), u) : Estado.Tel(c.S("Telefono")) == Estado.Tel(u)) ?? throw new Falla("Usuario o contraseña incorrectos.", 401);
            if (c.B("Bloqueado"))
                return Ok(new { Token = "", RefreshToken = "", FechaExpiracionToken = J.Fecha(DateTime.Now), IdUser = c.L("IdCliente"), Telefono = c.S("Telefono"), Correo = c.S("Email"), isBlock = true, blockMessage = c.S("MensajeBloqueo"), cambioDispositivo = false });
            if (c.S("Password") != x.B.S("Password"))
            {
                c["IntentosPassword"] = c.L("IntentosPassword") + 1;
                if (c.L("IntentosPassword") >= 3)
                    (c["Bloqueado"], c["MensajeBloqueo"]) = (true, "Tu usuario se bloqueó por exceder los intentos de acceso. Recupera tu contraseña para desbloquearlo.");
                throw new Falla("Usuario o contraseña incorrectos.", 401);
            }
            c["IntentosPassword"] = 0;
            var disp = x.B.S("IdDispositivo") ?? "";
            var s = e.NuevaSesion(c.L("IdCliente"), disp, out var token);
            var cambio = disp != c.S("Dispositivo");
            if (cambio) e.NuevoCodigo("SMS", c.S("Telefono"), "verificación de nuevo dispositivo");
            var ultimo = c.S("UltimoInicio") ?? J.Fecha(DateTime.Now);
            c["UltimoInicio"] = J.Fecha(DateTime.Now);
            return Ok(new
            {
                Token = token, RefreshToken = "", FechaExpiracionToken = J.Fecha(s.Expira), IdUser = c.L("IdCliente"), Nombre = c.S("Nombre"), NombreCompleto = NombreCompleto(c),
                Telefono = c.S("Telefono"), Correo = c.S("Email"), isBlock = false, blockMessage = "", cambioDispositivo = cambio,
                TelefonoWhatsapp = e.D["App"].S("TelefonoWhatsapp"), TelefonoSoporte = e.D["App"].S("TelefonoSoporte"), FechaUltimoInicioSesion = ultimo
            });
        });
        M("GET", "api/v1/authenticate/otptoken", Token, x => new { Token = Estado.Otp(x.S, Estado.Paso()), IdUsuario = x.Id });
        M("POST", "api/v1/authenticate/validacodigocelular", Libre, x =>
        {
            var c = e.Cliente(x.QL("idCliente")) ?? throw new Falla("El cliente no existe.", 404);
            // the code may be the one sent by SMS or the one sent to the e-mail ("Enviar de nuevo el código" sends both)
            if (Estado.Tel(c.S("Telefono")) != Estado.Tel(x.Q("telefono")) || !e.UsarCodigo(x.Q("telefono"), x.Q("codigo")) && !e.UsarCodigo(c.S("Email"), x.Q("codigo")))
                throw new Falla("El código es incorrecto o ha expirado.");
            (c["Dispositivo"], c["ModeloDispositivo"]) = (x.Q("idDispositivo"), x.Q("modeloDispositivo"));
            return Ok(null, "Tu dispositivo quedó registrado.");
        });

        foreach (var (ruta, canal, campo) in new[] { ("email", "E-mail", "Email"), ("sms", "SMS", "Telefono") })
            M("POST", "api/v1/RecuperaPassword/" + ruta, Libre, x =>
            {
                var destino = x.Q(ruta == "sms" ? "telefono" : "email");
                var c = Completo(c => canal == "SMS" ? Estado.Tel(c.S(campo)) == Estado.Tel(destino) : Igual(c.S(campo), destino))
                    ?? throw new Falla(canal == "SMS" ? "No encontramos un usuario con ese número telefónico." : "No encontramos un usuario con ese correo electrónico.");
                var temporal = "Ob" + RandomNumberGenerator.GetInt32(100000, 1000000);
                (c["Password"], c["Bloqueado"], c["IntentosPassword"]) = (temporal, false, 0);
                e.Enviar(canal, c.S(campo), $"Obverio: tu contraseña temporal es {temporal}.");
                return Ok(null, "Te enviamos una contraseña temporal.");
            });

        M("POST", "api/v1/codigoseguridad/existenip", Token, x => string.IsNullOrEmpty(x.C.S("Nip"))
            ? new { error = true, message = "Aún no tienes un código de seguridad." } : new { error = false, message = "Ya tienes un código de seguridad." });
        M("POST", "api/v1/codigoseguridad/verificarnip", Token, x =>
        {
            e.VerificarNip(x.C, x.Q("nip"));
            return new { error = false, message = "Código de seguridad correcto." };
        });
        foreach (var (ruta, canal) in new[] { ("email", "E-mail"), ("telefono", "SMS") })
            M("POST", "api/v1/codigoseguridad/enviacodigorestauracion" + ruta, Token, x =>
            {
                var nip = x.Q("nuevo_codigo").Trim();
                if (nip.Length is < 4 or > 6 || !nip.All(char.IsDigit)) throw new Falla("El código de seguridad debe tener de 4 a 6 dígitos.");
                x.C["NipPendiente"] = nip;
                e.NuevoCodigo(canal, x.C.S(canal == "SMS" ? "Telefono" : "Email"), "confirmación de código de seguridad", "nip:" + x.Id);
                return new { error = false, message = canal == "SMS" ? "Te enviamos un código por SMS." : "Te enviamos un código por correo electrónico." };
            });
        M("POST", "api/v1/codigoseguridad/validacodigorestauracion", Token, x =>
        {
            x.Propio(x.QL("id"));
            if (string.IsNullOrEmpty(x.C.S("NipPendiente")) || !e.UsarCodigo("nip:" + x.Id, x.Q("codigo")))
                throw new Falla("El código de validación es incorrecto o ha expirado.");
            (x.C["Nip"], x.C["IntentosNip"]) = (x.C.S("NipPendiente"), 0);
            x.C.Remove("NipPendiente");
            return new { error = false, message = "Tu código de seguridad se guardó con éxito." };
        });

        // ---- enrolment ----
        M("POST", "api/v1/onboarding/NuevoRegistro", Libre, x =>
        {
            var b = x.B;
            var (email, tel) = (b.S("Email")?.Trim(), Estado.Tel(b.S("Telefono")));
            JsonObject p;
            if (b.S("OnBoardingType") == "Membresia")
            {
                var inv = e.D.O("Invitaciones").FirstOrDefault(i => Igual(i.S("Membresia"), b.S("Membresia")) && Igual(i.S("Folio"), b.S("Codigo")))
                    ?? throw new Falla("El número de membresía o el folio no son válidos.");
                p = Clientes.FirstOrDefault(c => c.S("Invitacion") == inv.S("Folio"));
                if (p?.L("OnboardingCompleto") == 1) throw new Falla("Esta membresía ya está registrada, inicia sesión.");
                // the company's invitation carries the member's data, which prefills the form
                if (p == null)
                {
                    p = Prospecto(null, null);
                    foreach (var (k, v) in inv["Persona"]?.AsObject() ?? new JsonObject()) p[k] = v?.DeepClone();
                }
                (p["Invitacion"], p["IdMembresia"], p["IdEmpresa"], p["NumeroMembresia"]) = (inv.S("Folio"), inv.L("IdMembresia"), inv.L("IdEmpresa"), inv.S("Membresia"));
                return Registrado(p);
            }
            JsonObject mon = null;
            if (b.S("OnBoardingType") == "Monedero")
            {
                mon = e.D.Por("Monederos", "Numero", J.Digitos(b.S("Membresia"))) ?? throw new Falla("El número de monedero no existe.");
                if (!Igual(mon.S("CodigoActivacion"), b.S("Codigo"))) throw new Falla("El código de activación es incorrecto.");
                var duenio = Clientes.FirstOrDefault(c => c.S("Monedero") == mon.S("Numero"));
                if (duenio?.L("OnboardingCompleto") == 1) throw new Falla("El monedero ya está registrado, inicia sesión.");
                if (duenio != null)
                    return Estado.Tel(duenio.S("Telefono")) == tel
                        ? new { Error = true, Message = "La tarjeta ya ha sido asignada a otro usuario.", IdClienteMonedero = duenio.L("IdCliente"), PantallaObMonedero = duenio.L("PantallaOb") }
                        : throw new Falla("El monedero no está disponible.");
            }
            if (string.IsNullOrEmpty(email) || !email.Contains('@') || tel.Length != 10) throw new Falla("Ingresa un correo electrónico y un teléfono de 10 dígitos válidos.");
            var otro = Clientes.FirstOrDefault(c => Estado.Tel(c.S("Telefono")) == tel || Igual(c.S("Email"), email));
            if (otro?.L("OnboardingCompleto") == 1) throw new Falla("El correo o el teléfono ya están registrados, inicia sesión.");
            if (otro != null && (Estado.Tel(otro.S("Telefono")) != tel || !Igual(otro.S("Email"), email) || mon != null && otro.S("Monedero") != null))
                throw new Falla("El correo o el teléfono ya se usan en otro registro.");
            p = otro ?? Prospecto(email, tel);
            if (mon != null) p["Monedero"] = mon.S("Numero");
            return Registrado(p);
        });
        M("POST", "api/v1/onboarding/EnviaCodigoCelular", Libre, x =>
        {
            var t = Estado.Tel(x.Q("telefono"));
            if (t.Length != 10) throw new Falla("El número telefónico no es válido.");
            if (e.Cliente(x.QL("id_usuario")) is { } p && p.L("OnboardingCompleto") == 0 && string.IsNullOrEmpty(p.S("Telefono"))) p["Telefono"] = t;
            e.NuevoCodigo("SMS", t, "verificación");
            return Ok(null, "Te enviamos un código por SMS.");
        });
        M("POST", "api/v1/onboarding/codigo/envia_email", Libre, x =>
        {
            var m = x.Q("email").Trim();
            if (!m.Contains('@')) throw new Falla("El correo electrónico no es válido.");
            e.NuevoCodigo("E-mail", m, "verificación");
            return Ok(null, "Te enviamos un código por correo electrónico.");
        });
        M("POST", "api/v1/onboarding/ValidaCodigoCelular", Libre, x =>
        {
            var t = Estado.Tel(x.Q("telefono"));
            if (!e.UsarCodigo(t, x.Q("codigo_celular"))) throw new Falla("El código es incorrecto o ha expirado.");
            foreach (var c in Clientes.Where(c => Estado.Tel(c.S("Telefono")) == t)) c["TelefonoVerificado"] = true;
            return Ok(null, "Tu teléfono quedó verificado.");
        });

        // OCR stand-in: the data comes from the image's bytes; an illegible photo gives empty fields.
        JsonObject Ocr(Peticion x, string campo, long idCliente = 0)
        {
            var img = x.Bytes(campo);
            if (!Estado.Legible(img)) return null;
            if (idCliente != 0) e.Documentos[$"{idCliente}:1"] = img;
            return e.Identidad(img);
        }
        M("POST", "api/v1/onboarding/OcrCredencialElectorFront", Libre, x =>
        {
            var r = Ocr(x, "CredencialElectorFront", x.B.L("IdCliente"));
            return r?.Sin("Numero") ?? new JsonObject().Tomar("Nombre", "ApellidoPaterno", "ApellidoMaterno", "Curp", "ClaveElector", "FechaNacimiento", "Sexo", "Pais", "Calle", "Colonia", "AlcaldiaMunicipio", "Cp", "Estado");
        });
        M("POST", "api/v1/onboarding/OcrCredencialElectorBack", Libre, x => new { ClaveIdentificadorOcr = Ocr(x, "CredencialElectorBack")?.S("Numero") ?? "" });
        M("POST", "api/v1/onboarding/onboarding/ocrpasaporte", Libre, x =>
        {
            var r = Ocr(x, "Passport");
            return new { Surname = r?.S("Nombre") ?? "", FirstSurname = r?.S("ApellidoPaterno") ?? "", SecondSurname = r?.S("ApellidoMaterno") ?? "", DateBirth = r?.S("FechaNacimiento") ?? "", Sex = r?.S("Sexo") ?? "", PassportNumber = r == null ? "" : "G" + r.S("Numero")[..8], Nationality = r == null ? "" : "MEXICANA", Country = r?.S("Pais") ?? "" };
        });
        M("POST", "api/v1/onboarding/OcrFormaMigratoria", Libre, x =>
        {
            var (r, paises) = (Ocr(x, "FormaMigratoria"), e.D.O("Paises").Skip(1).ToList());
            return new { Name = r?.S("Nombre") ?? "", FirstSurname = r?.S("ApellidoPaterno") ?? "", SecondSurname = r?.S("ApellidoMaterno") ?? "", Curp = r?.S("Curp") ?? "", Country = r == null ? "" : paises[r.S("Numero")[0] % paises.Count].S("nombre_es"), DateBirth = r?.S("FechaNacimiento") ?? "", Sex = r?.S("Sexo") ?? "", Nue = r?.S("Numero") ?? "" };
        });
        M("POST", "api/v1/onboarding/ComparacionFacial", Libre, x =>
        {
            var id = x.B.L("IdCliente");
            var doc = e.Documentos.GetValueOrDefault($"{id}:1") ?? throw new Falla("Primero registra la foto de tu identificación.");
            var sim = Estado.Similitud(doc, x.Bytes("Destino"));
            if (sim >= Estado.Umbral && e.Cliente(id) is { } p) p["CoincidenciaFacial"] = sim.ToString();
            return new { Error = sim < Estado.Umbral, Message = sim < Estado.Umbral ? "El rostro no coincide con la identificación." : "", Porcentaje = $"{sim}%" };
        });
        M("GET", "api/v1/perfil/datospersonales", Libre, x =>
        {
            var c = Visible(x, x.QL("id_cliente"));
            var r = c.Tomar("Nombre", "ApellidoPaterno", "ApellidoMaterno", "Email", "Sexo", "Curp", "Rfc", "PaisNacimiento", "OcupacionActividad", "CoincidenciaFacial", "FechaNacimiento");
            (r["Movil"], r["IdNacionalidad"], r["IdPais"]) = (c.S("Telefono") ?? "", c.L("IdNacionalidad"), c.L("IdPais"));
            r["Direccion"] = c["Direccion"].Tomar("Calle", "CalleNumero", "NumeroInterior", "CodigoPostal", "Colonia", "DelegacionMunicipio", "CiudadEstado");
            return r;
        });

        M("POST", "api/v1/Registro/NuevoCliente", Libre, x =>
        {
            var (b, c) = (x.B, Prospecto(x.B.L("IdCliente")));
            var pantalla = b.L("OnboardingPantallaPendiente");
            if (pantalla >= 1 && !c.B("TelefonoVerificado")) throw new Falla("Primero valida tu número de teléfono.");
            foreach (var k in new[] { "Nombre", "ApellidoPaterno", "ApellidoMaterno", "Curp", "Email", "Sexo", "EntidadNacimiento", "PaisNacimiento", "Rfc", "Nacionalidad", "CoincidenciaFacial" })
                if (!string.IsNullOrWhiteSpace(b.S(k))) c[k] = b.S(k).Trim();
            if (!string.IsNullOrWhiteSpace(b.S("Actividad"))) c["OcupacionActividad"] = b.S("Actividad");
            if (DateTime.TryParse(b.S("FechaNacimiento"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) && f.Year > 1900) c["FechaNacimiento"] = f.ToString("yyyyMMdd");
            if (b.L("idNacionalidad") > 0) c["IdNacionalidad"] = b.L("idNacionalidad");
            if (b.L("idPais") > 0) c["IdPais"] = b.L("idPais");
            if (!string.IsNullOrEmpty(b.S("IdDispositivo"))) c["Dispositivo"] = b.S("IdDispositivo");
            c["PantallaOb"] = Math.Max(c.L("PantallaOb"), pantalla);
            if (b.L("OnboardingCompleto") == 1) Terminar(c, b.S("Password"), b.S("PasswordConfirm"));
            return Ok(new { IdCliente = c.L("IdCliente"), PantallaOb = c.L("PantallaOb") }, "Registro actualizado.");
        });
        M("POST", "api/v1/Registro/Direccion", Libre, x =>
        {
            var c = Prospecto(x.B.L("IdCliente"));
            if (J.Digitos(x.B.S("CodigoPostal")).Length != 5) throw new Falla("El código postal debe tener 5 dígitos.");
            c["Direccion"] = x.B.Tomar("Calle", "CalleNumero", "NumeroInterior", "CodigoPostal", "Colonia", "DelegacionMunicipio", "CiudadEstado", "TipoVivienda");
            return new { Error = false, Message = "Dirección registrada." };
        });
        M("POST", "api/v1/Registro/Documento", Libre, x =>
        {
            var (c, tipo, doc) = (Prospecto(x.B.L("IdCliente")), x.B.S("TipoDocumento"), x.Bytes("Documento"));
            if (tipo is not ("1" or "2" or "3" or "4" or "5" or "6")) throw new Falla("El tipo de documento no es válido.");
            if (doc.Length == 0 || tipo != "6" && !Estado.Legible(doc)) throw new Falla("La imagen del documento no es legible, tómala de nuevo.");
            e.Documentos[$"{c.L("IdCliente")}:{tipo}"] = doc;
            return new { Error = false, Message = "Documento registrado." };
        });
        M("POST", "api/v1/Registro/Membresia", Libre, x =>
        {
            var (b, c) = (x.B, Prospecto(x.B.L("IdCliente")));
            if (c.S("Invitacion") == null) throw new Falla("El registro no corresponde a una membresía.");
            var tel = Estado.Tel(b.S("Telefono"));
            if (!c.B("TelefonoVerificado") || Estado.Tel(c.S("Telefono")) != tel) throw new Falla("Primero valida tu número de teléfono.");
            if (Clientes.Any(o => o != c && (Igual(o.S("Email"), b.S("Email")) || Estado.Tel(o.S("Telefono")) == tel))) throw new Falla("El correo o el teléfono ya están registrados.");
            foreach (var k in new[] { "Nombre", "ApellidoPaterno", "ApellidoMaterno", "Email" }) c[k] = b.S(k)?.Trim();
            c["Sexo"] = b.S("Genero");
            if (DateTime.TryParse(b.S("FechaNacimiento"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var f)) c["FechaNacimiento"] = f.ToString("yyyyMMdd");
            c["Direccion"] = new JsonObject { ["Calle"] = b.S("Calle"), ["CalleNumero"] = b.S("NumeroExterior"), ["DelegacionMunicipio"] = b.S("DelegacionMunicipio"), ["CiudadEstado"] = b.S("CiudadEstado") };
            Terminar(c, b.S("PasswordUno"), b.S("PasswordDos"));
            return Ok(null, "Tu membresía quedó registrada, ya puedes iniciar sesión.");
        });

        // ---- catalogues ----
        M("GET", "api/v1/Catalogo/codigo_postal", Libre, x =>
        {
            var cp = e.D.Por("CodigosPostales", "cp", x.Q("codigo_postal").Trim()) ?? throw new Falla("El código postal no existe.", 404);
            return cp.Tomar("Colonias", "Municipio", "Estado");
        });
        M("GET", "api/v1/Catalogo/bancos", Libre, x => e.D["Bancos"]);
        M("GET", "api/v1/Catalogo/pais_nacionalidad", Libre, x => e.D["Nacionalidades"]);
        M("GET", "api/v1/Catalogo/entidad_federativa", Libre, x => e.D.O("Estados").Select(s => s.Tomar("d_estado", "clave_estado")));
        M("GET", "api/v1/Catalogo/actividad_economica", Libre, x =>
        {
            var (pag, reg, q) = (Math.Max(1, x.QL("pagina")), x.QL("registros") > 0 ? x.QL("registros") : 15, Plano(x.Q("busqueda")));
            return e.D.O("Actividades").Where(a => Plano(a.S("Actividad")).Contains(q)).Skip((int)((pag - 1) * reg)).Take((int)reg);
        });
        M("GET", "api/v1/terminoscondiciones", Libre, x => new { Error = false, Message = "", TerminosCondiciones = e.D["App"].S("TerminosCondiciones") });
        M("GET", "api/v1/inicio/info", Libre, x => e.D["App"].Sin("TerminosCondiciones"));
    }

    static string Plano(string s) => string.Concat((s ?? "").Trim().ToLowerInvariant().Normalize(System.Text.NormalizationForm.FormD).Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark));

    JsonObject Prospecto(string email, string tel)
    {
        var p = new JsonObject { ["IdCliente"] = e.NuevoId(), ["Email"] = email, ["Telefono"] = tel, ["PantallaOb"] = 0, ["OnboardingCompleto"] = 0, ["Cuentas"] = new JsonArray() };
        e.D.A("Clientes").Add(p);
        return p;
    }
    JsonObject Prospecto(long id)
    {
        var c = e.Cliente(id) ?? throw new Falla("El registro no existe.");
        return c.L("OnboardingCompleto") == 1 ? throw new Falla("El registro ya se completó, inicia sesión.") : c;
    }
    static object Registrado(JsonObject p) => new { Error = false, Message = "", Result = new { IdCliente = p.L("IdCliente"), PantallaOb = p.L("PantallaOb") } };

    void Terminar(JsonObject c, string password, string confirmacion)
    {
        if ((password ?? "").Length < 6) throw new Falla("La contraseña debe tener al menos 6 caracteres.");
        if (password != confirmacion) throw new Falla("Las contraseñas no coinciden.");
        if (string.IsNullOrWhiteSpace(c.S("Nombre"))) throw new Falla("Faltan tus datos personales.");
        c["Password"] = password;
        e.Completar(c);
    }
}
