// Stand-in for the bank's API gateway: payroll loans (agreements and credit line, calculator, CLABEs, terms,
// questions, guarantor checks, requests and the customer's loans).
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class Rutas
{
    static readonly long[] Vigentes = [0, -1, -26];

    /// <summary>The customer's credit line less what is owed on current loans.</summary>
    static decimal Linea(JsonObject c) => Math.Max(0, c.D("LineaCredito") - c.O("Creditos").Where(k => Vigentes.Contains(k.L("Estatus"))).Sum(k => k.D("FaltaPagar")));

    JsonObject Convenio(JsonObject c, long id) =>
        e.D.O("Convenios").FirstOrDefault(k => k.L("IdConvenioEmpresa") == id && k.L("IdEmpresa") == c.L("IdEmpresa")) ?? throw new Falla("El convenio no existe.");

    static (decimal Comision, decimal Deposito, decimal Interes, decimal Proyeccion, decimal Descuento) Calculo(JsonObject conv, JsonObject plazo, decimal monto)
    {
        var comision = Math.Round(monto * conv.D("ComisionApertura") / 100 * 1.16m, 2);
        var interes = Math.Round(monto * plazo.D("Tasa") / 100 * plazo.D("NumeroPlazo"), 2);
        return (comision, monto - comision, interes, monto + interes, Math.Round((monto + interes) / Math.Max(1, plazo.D("NumeroPlazo")), 2));
    }

    /// <summary>A guarantor: another customer of the same company, found by employee number, phone or e-mail, with room to back one more loan.</summary>
    JsonObject Aval(JsonObject c, JsonObject conv, string texto)
    {
        texto = texto?.Trim() ?? "";
        var a = Completo(o => o.S("NumeroEmpleado") == texto || Igual(o.S("Email"), texto) || texto.Length >= 10 && Estado.Tel(o.S("Telefono")) == Estado.Tel(texto))
            ?? throw new Falla($"No encontramos al aval \"{texto}\".");
        if (a == c) throw new Falla("No puedes ser tu propio aval.");
        if (a.L("IdEmpresa") != c.L("IdEmpresa")) throw new Falla($"{NombreCompleto(a)} no pertenece a tu empresa.");
        var respalda = Clientes.SelectMany(o => o.O("Creditos")).Count(k => Vigentes.Contains(k.L("Estatus")) && k.A("Avales").Any(v => (long)v == a.L("IdCliente")));
        if (respalda >= conv.L("CreditosActivosAval")) throw new Falla($"{NombreCompleto(a)} ya respalda el máximo de créditos permitido.");
        return a;
    }

    void Credito()
    {
        M("POST", "api/credito/montos", Token, x =>
        {
            x.Propio(x.B.L("idUsuario"));
            var linea = Linea(x.C);
            return e.D.O("Convenios").Where(k => k.L("IdEmpresa") == x.C.L("IdEmpresa")).Select(k =>
            {
                var o = k.Sin("IdEmpresa", "ComisionApertura", "UrlTerminosCondiciones", "UrlDocumentoContrato");
                var plazos = new JsonArray();
                foreach (var p in k.O("Plazos").Where(p => p.D("Minimo") <= linea))
                {
                    var q = p.Sin();
                    q["Maximo"] = (long)Math.Min(p.D("Maximo"), Math.Floor(linea / Math.Max(1, k.D("MultiploSolicitud"))) * Math.Max(1, k.D("MultiploSolicitud")));
                    plazos.Add(q);
                }
                (o["Plazos"], o["LineaCredito"]) = (plazos, (long)linea);
                o["MensajeErrorPlazos"] = plazos.Count == 0 ? "Tu línea de crédito disponible no alcanza el monto mínimo." : "";
                return o;
            });
        });
        M("GET", "api/credito/calculadora", Token, x =>
        {
            var conv = Convenio(x.C, x.QL("idConvenioEmpresa"));
            var plazo = conv.Por("Plazos", "IdConvenioPlazo", x.QL("idConvenioPlazo")) ?? throw new Falla("El plazo no existe.");
            var r = Calculo(conv, plazo, x.QD("monto"));
            return new { Proyeccion = r.Proyeccion, Descuento = r.Descuento, Comision = r.Comision, Deposito = r.Deposito, Interes = r.Interes };
        });
        M("GET", "api/credito/clabe", Token, x => x.C.O("Clabes"));
        M("POST", "api/credito/clabe", Token, x =>
        {
            x.Propio(x.B.L("IdCliente"));
            var clabe = J.Digitos(x.B.S("Clabe"));
            var banco = clabe.Length == 18 ? e.BancoDe(clabe) : null;
            if (banco == null) throw new Falla("La CLABE no es válida.");
            if (string.IsNullOrWhiteSpace(x.B.S("Alias"))) throw new Falla("Escribe un alias para la CLABE.");
            if (x.C.Por("Clabes", "Clabe", clabe) != null) throw new Falla("La CLABE ya está registrada.");
            x.C.A("Clabes").Add(new JsonObject
            {
                ["IdDestinatario"] = e.NuevoId(), ["IdCliente"] = x.Id, ["Clabe"] = clabe, ["Nbanco"] = banco.S("nombre"), ["Tipo"] = 1, ["IsDefault"] = x.C.A("Clabes").Count == 0 ? 1 : 0,
                ["FechaAlta"] = J.Fecha(DateTime.Now), ["FechaActualizacion"] = J.Fecha(DateTime.Now), ["Status"] = 1, ["NumeroTarjeta"] = "", ["Alias"] = x.B.S("Alias").Trim(),
                ["NombreBeneficiario"] = NombreCompleto(x.C), ["RfcBeneficiario"] = x.C.S("Rfc") ?? "", ["EmailBeneficiario"] = x.C.S("Email") ?? ""
            });
            return Ok(null, "CLABE registrada.");
        });
        M("POST", "api/credito/terminosconvenio", Token, x =>
        {
            x.Propio(x.B.L("IdCliente"));
            var conv = Convenio(x.C, x.B.L("IdConvenioEmpresa"));
            var plazo = conv.Por("Plazos", "NumeroPlazo", x.B.L("NumeroPlazo")) ?? throw new Falla("El plazo no existe.");
            var r = Calculo(conv, plazo, x.B.D("Cantidad"));
            return new
            {
                TerminosCondiciones = $"{conv.S("NombreConvenio")}: {NombreCompleto(x.C)} solicita {J.Dinero(x.B.D("Cantidad"))}; recibirá {J.Dinero(r.Deposito)} en la cuenta {x.B.S("CuentaDispersion")} " +
                    $"(comisión por apertura con IVA {J.Dinero(r.Comision)}) y pagará {plazo.L("NumeroPlazo")} descuentos quincenales de {J.Dinero(r.Descuento)}, " +
                    $"total {J.Dinero(r.Proyeccion)} (tasa {plazo.D("Tasa")}% quincenal).",
                UrlTerminosCondiciones = conv.S("UrlTerminosCondiciones"), UrlDocumentoContrato = conv.S("UrlDocumentoContrato")
            };
        });
        M("GET", "api/credito/preguntaspldconvenio", Token, x => e.D["Preguntas"]);
        M("POST", "api/credito/validaaval", Token, x =>
        {
            x.Propio(x.B.L("Id_usuario"));
            var a = Aval(x.C, Convenio(x.C, x.B.L("Id_convenio_empresa")), x.B.S("Aval"));
            x.C.A("AvalesValidados").Add(new JsonObject { ["IdConvenio"] = x.B.L("Id_convenio_empresa"), ["IdAval"] = a.L("IdCliente"), ["Fecha"] = J.Fecha(DateTime.Now) });
            return Ok(null, $"{NombreCompleto(a)} puede ser tu aval.");
        });
        M("POST", "api/credito/solicitarcredito", Token, x =>
        {
            var b = x.B;
            x.Propio(b.L("IdUsuario"));
            var conv = Convenio(x.C, b.L("IdConvenioEmpresa"));
            var plazo = conv.Por("Plazos", "IdConvenioPlazo", b.L("IdConvenioPlazo")) ?? throw new Falla("El plazo no existe.");
            e.VerificarNip(x.C, b.S("Nip"));
            var monto = b.D("Cantidad");
            if (monto < plazo.D("Minimo") || monto > Math.Min(plazo.D("Maximo"), Linea(x.C)))
                throw new Falla($"El monto debe estar entre {J.Dinero(plazo.D("Minimo"))} y {J.Dinero(Math.Min(plazo.D("Maximo"), Linea(x.C)))}.");
            var clabe = J.Digitos(b.S("Clabe"));
            if (x.C.Por("Clabes", "Clabe", clabe) == null && x.C.Por("Cuentas", "Clabe", clabe) == null) throw new Falla("La CLABE no está registrada a tu nombre.");
            if (b["Respuestas"]?.AsArray().Count != e.D["Preguntas"].AsArray().Count) throw new Falla("Responde todas las preguntas.");
            var avales = (b["Avales"] as JsonArray ?? []).Select(v => Aval(x.C, conv, v?.ToString())).ToList();
            if (conv.B("SolicitaAval") && avales.Select(a => a.L("IdCliente")).Distinct().Count() < conv.L("CantidadAvalesSolicitados"))
                throw new Falla($"Este convenio requiere {conv.L("CantidadAvalesSolicitados")} aval(es) distintos.");
            var r = Calculo(conv, plazo, monto);
            var id = e.NuevoId();
            var proximo = DateTime.Today.Day < 15 ? new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15) : new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(-1);
            x.C.A("Creditos").Add(new JsonObject
            {
                ["IdCredito"] = id, ["Estatus"] = -1, ["EstatusString"] = "Pendiente por Aprobar", ["FechaAlta"] = J.Fecha(DateTime.Now), ["MontoSolicitado"] = J.Dinero(monto),
                ["Tasa"] = $"{plazo.D("Tasa")}%", ["NumeroPlazos"] = plazo.L("NumeroPlazo"), ["NumeroCredito"] = $"CR-{id}", ["TotalPagado"] = 0, ["FaltaPagar"] = r.Proyeccion,
                ["Periodicidad"] = "Quincenal", ["PeriodicidadEtiqueta"] = "quincenas", ["SolicitaAval"] = conv.B("SolicitaAval"), ["FechaProximoPago"] = proximo.ToString("dd/MM/yyyy"),
                ["MontoMaximoProximoCredito"] = J.Dinero(Math.Max(0, Linea(x.C) - r.Proyeccion)), ["Clabe"] = clabe, ["IdConvenioEmpresa"] = conv.L("IdConvenioEmpresa"),
                ["Avales"] = new JsonArray(avales.Select(a => (JsonNode)a.L("IdCliente")).ToArray()), ["Respuestas"] = b["Respuestas"].DeepClone()
            });
            e.Notificar(x.C, "Solicitud de préstamo recibida", $"Tu solicitud CR-{id} por {J.Dinero(monto)} está pendiente por aprobar.");
            return Ok(null, $"Tu solicitud CR-{id} por {J.Dinero(monto)} fue registrada y está pendiente por aprobar.");
        });
        M("GET", "api/credito/listacreditos", Token, x =>
        {
            x.Propio(x.QL("id_usuario"));
            return x.C.O("Creditos").OrderByDescending(k => k.Fecha("FechaAlta")).Select(k => k.Sin("Clabe", "Avales", "Respuestas", "IdConvenioEmpresa"));
        });
    }
}
