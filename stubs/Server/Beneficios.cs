// Stand-in for the bank's API gateway: membership (insurance, assistance, benefits, coupons), discount network
// (ratings, reports, likes), notifications, HR documents and the time clock with its face enrolment.
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class Rutas
{
    JsonObject Membresia(Peticion x)
    {
        var m = e.D.Por("Membresias", "Id", x.P("id"));
        if (m == null || m.L("Id") != x.C.L("IdMembresia")) throw new Falla("La membresía no corresponde a tu usuario.", 403);
        return m;
    }
    IEnumerable<JsonObject> Coberturas(Peticion x, string lista) => Membresia(x).O(lista).Select(s =>
    {
        var o = s.Sin();
        (o["NombreMembresia"], o["NumeroMembresia"]) = (e.D.Por("Membresias", "Id", x.C.L("IdMembresia")).S("Nombre"), x.C.S("NumeroMembresia"));
        return o;
    });

    /// <summary>A coupon as this customer sees it: folios left, whether the customer may redeem now, and the folios got.</summary>
    JsonObject Cupon(JsonObject cup, long idCliente)
    {
        var suyas = cup.O("Redenciones").Where(r => r.L("IdCliente") == idCliente).ToList();
        var ultima = suyas.Select(r => r.Fecha("Fecha")).DefaultIfEmpty(DateTime.MinValue).Max();
        var proxima = ultima == DateTime.MinValue ? (DateTime?)null : ultima.AddDays((double)cup.D("PeriodoDias"));
        var o = cup.Sin("Folios", "Redenciones", "PeriodoDias", "VigenciaDias", "NoVecesRedimir", "ProximaCargaDias");
        o["Folios_disponibles"] = cup.A("Folios").Count > 0;
        o["Esta_en_periodo"] = suyas.Count < cup.L("NoVecesRedimir") && (proxima == null || proxima <= DateTime.Now);
        o["Fecha_fin"] = e.Arranque.AddDays((double)cup.D("VigenciaDias")).ToString("yyyyMMdd");
        o["Fecha_proxima_redimir"] = suyas.Count < cup.L("NoVecesRedimir") ? proxima?.ToString("yyyyMMdd") : null;
        o["Fecha_estimada_proxima_carga"] = cup.A("Folios").Count > 0 ? null : e.Arranque.AddDays((double)cup.D("ProximaCargaDias")).ToString("yyyyMMdd");
        o["Ultimo_folio"] = new JsonArray(suyas.OrderByDescending(r => r.Fecha("Fecha")).Select((r, i) => (JsonNode)new JsonObject
        {
            ["Id"] = r.L("Id"), ["Id_beneficio"] = cup.L("Id"), ["Id_cliente"] = idCliente, ["No_veces_redimido"] = suyas.Count - i, ["No_veces_redimir"] = cup.L("NoVecesRedimir"),
            ["Fecha_proxima_redimir"] = proxima?.ToString("yyyyMMdd"), ["Fecha_alta"] = r.S("Fecha"), ["Fecha_actualizacion"] = r.S("Fecha"), ["Activo"] = 1,
            ["Folio_actual"] = r.S("Folio"), ["Folio_imagen"] = Convert.ToBase64String(Estado.Barras(r.S("Folio"))), ["Fecha_inicio"] = r.S("Fecha"), ["Fecha_fin"] = o.S("Fecha_fin")
        }).ToArray());
        return o;
    }

    /// <summary>Discounts within the radius (km) of the position, nearest first, with this customer's like.</summary>
    IEnumerable<JsonObject> Cercanos(Peticion x, decimal lat, decimal lon, long categoria, decimal radio) =>
        e.D.O("Descuentos").Where(d => categoria == 0 || d.L("IdCategoria") == categoria)
            .Select(d => (d, km: Estado.Km((double)lat, (double)lon, (double)d.D("Latitud"), (double)d.D("Longitud"))))
            .Where(p => p.km <= (double)(radio > 0 ? radio : 40)).OrderBy(p => p.km).Select(p =>
            {
                var o = p.d.Sin();
                o["Distancia"] = Math.Round(p.km, 2);
                o["TextoFavorito"] = x.C.A("Likes").Any(l => (long)l == p.d.L("Id")) ? "En tus favoritos" : "";
                return o;
            });

    void Beneficios()
    {
        M("GET", "api/v1/membresia/{id}/seguros", Token, x => Coberturas(x, "SegurosLista"));
        M("GET", "api/v1/membresia/{id}/asistencias", Token, x => Coberturas(x, "AsistenciasLista"));
        M("GET", "api/v1/membresia/{id}/beneficios", Token, x =>
        {
            x.Propio(x.QL("id_usuario"));
            var m = Membresia(x);
            return new { Beneficio = Coberturas(x, "BeneficiosLista"), Cupones = m.O("Cupones").Select(c => Cupon(c, x.Id)) };
        });
        M("POST", "api/v1/membresia/{id}/redimir", Token, x =>
        {
            x.Propio(x.B.L("IdUsuario"));
            var cup = Membresia(x).Por("Cupones", "Id", x.B.L("IdBeneficio")) ?? throw new Falla("El cupón no existe.");
            var vista = Cupon(cup, x.Id);
            if (DateTime.Now.ToString("yyyyMMdd").CompareTo(vista.S("Fecha_fin")) > 0) throw new Falla("El cupón ya no está vigente.");
            if (!vista.B("Folios_disponibles")) throw new Falla("No hay cupones disponibles.");
            if (!vista.B("Esta_en_periodo")) throw new Falla("Aún no puedes obtener este cupón de nuevo.");
            var folios = cup.A("Folios");
            var folio = folios[0]!.ToString();
            folios.RemoveAt(0);
            cup.A("Redenciones").Add(new JsonObject { ["Id"] = e.NuevoId(), ["IdCliente"] = x.Id, ["Folio"] = folio, ["Fecha"] = J.Fecha(DateTime.Now) });
            return Ok(new { Error = false, Folio = folio, IdBeneficio = cup.L("Id"), IdCliente = x.Id, UltimoFolio = folios.Count == 0, FechaFin = vista.S("Fecha_fin") }, "Cupón obtenido.");
        });

        M("GET", "api/v1/descuento/categorias", Token, x => e.D.O("Categorias").Where(c => x.Q("tipo") == "" || c.S("tipo") == x.Q("tipo")));
        M("GET", "api/v1/descuento/subcategoria", Token, x => e.D.O("SubCategorias").Where(s => s.L("IdCategoria") == x.QL("id_categoria")));
        M("GET", "api/v1/descuento/proveedor-servicio", Token, x => { x.Propio(x.QL("idCliente")); return e.D["Proveedores"]; });
        M("GET", "api/v1/descuento/redDescuentos", Token, x =>
        {
            x.Propio(x.QL("idCliente"));
            return Cercanos(x, x.QD("latitud"), x.QD("longitud"), x.QL("idCategoria"), x.QD("radioBusqueda"));
        });
        M("GET", "api/v1/descuento/busqueda", Token, x =>
        {
            var (prov, nombre, esp) = (x.Q("id_proveedor"), Plano(x.Q("nombreComercio")), x.Q("id_especialidad"));
            return Cercanos(x, x.QD("latitud"), x.QD("longitud"), x.QL("idCategoria"), x.QD("radio"))
                .Where(d => (prov == "" || d.S("IdProveedor") == prov) && Plano(d.S("NombreComercio")).Contains(nombre) && (esp == "" || d.S("IdSubCategoria") == esp));
        });
        M("GET", "api/v1/descuento/calificacion", Token, x =>
        {
            x.Propio(x.QL("id_usuario"));
            return x.C.O("Calificaciones").Where(r => r.L("IdDescuento") == x.QL("id_descuento")).Select(r => new { Id = r.L("Id"), Calificacion = r.S("Calificacion") });
        });
        foreach (var ruta in new[] { "calificacion", "updateCalificacion" })
            M("POST", "api/v1/descuento/" + ruta, Token, x =>
            {
                var b = x.B;
                x.Propio(b.L("IdCliente"));
                var d = e.D.Por("Descuentos", "Id", b.L("IdDescuento")) ?? throw new Falla("El descuento no existe.");
                var cal = b.L("Calificacion");
                if (cal is < 1 or > 5) throw new Falla("La calificación debe ser de 1 a 5.");
                var r = ruta == "calificacion" ? null : x.C.Por("Calificaciones", "Id", b.L("id_calificacion")) ?? throw new Falla("La calificación no existe.");
                if (r == null)
                {
                    if (x.C.Por("Calificaciones", "IdDescuento", d.L("Id")) != null) throw new Falla("Ya calificaste este descuento.");
                    x.C.A("Calificaciones").Add(r = new JsonObject { ["Id"] = e.NuevoId(), ["IdDescuento"] = d.L("Id") });
                }
                (r["Calificacion"], r["Fecha"]) = (cal.ToString(), J.Fecha(DateTime.Now));
                var todas = Clientes.SelectMany(c => c.O("Calificaciones")).Where(c => c.L("IdDescuento") == d.L("Id")).ToList();
                return new { Error = false, Message = "Gracias por tu calificación.", Id = r.L("Id"), Promedio = Math.Round(todas.Average(c => (double)c.D("Calificacion")), 1), Total = todas.Count };
            });
        M("POST", "api/v1/descuento/reportar", Token, x =>
        {
            x.Propio(x.B.L("IdCliente"));
            if (e.D.Por("Descuentos", "Id", x.B.L("IdDescuento")) == null) throw new Falla("El descuento no existe.");
            if (string.IsNullOrWhiteSpace(x.B.S("ComentarioReporte"))) throw new Falla("Escribe el motivo del reporte.");
            var r = x.B.Sin("Image");
            (r["Id"], r["Fecha"], r["TamanoImagen"], r["Error"], r["Message"]) = (e.NuevoId(), J.Fecha(DateTime.Now), x.Bytes("Image").Length, false, "Tu reporte fue recibido.");
            e.D.A("Reportes").Add(r.DeepClone());
            return r;
        });
        M("POST", "api/v1/descuento/acciones", Token, x =>
        {
            x.Propio(x.B.L("IdCliente"));
            var id = x.B.L("IdDescuento");
            if (e.D.Por("Descuentos", "Id", id) == null) throw new Falla("El descuento no existe.");
            var likes = x.C.A("Likes");
            likes.Where(l => (long)l == id).ToList().ForEach(l => likes.Remove(l));
            if (x.B.B("Like")) likes.Add(id);
            return Ok(null, x.B.B("Like") ? "Agregado a tus favoritos." : "Quitado de tus favoritos.");
        });

        M("GET", "api/v1/notificacion/notificaciones", Token, x =>
        {
            x.Propio(x.QL("idUsuario"));
            return x.C.O("Notificaciones").OrderByDescending(n => n.Fecha("FechaAlta"));
        });

        M("GET", "api/v1/trabajo/categoriasRh", Token, x =>
        {
            x.Propio(x.QL("idCliente"));
            var emp = e.D.Por("Empresas", "IdEmpresa", x.C.L("IdEmpresa"));
            if (x.QL("idEmpresa") != x.C.L("IdEmpresa") || emp == null) throw new Falla("No perteneces a la empresa indicada.", 403);
            return new { CategoriasRh = emp.O("CategoriasRh").Select(c => c.Tomar("Id", "Nombre")), Entrada = !x.C.B("EnTurno"), RelojChecador = emp.B("RelojChecador") };
        });
        M("GET", "api/v1/trabajo/documentosrh", Token, x =>
        {
            x.Propio(x.QL("idUsuario"));
            var emp = e.D.Por("Empresas", "IdEmpresa", x.C.L("IdEmpresa"));
            if (x.QL("idEmpresa") != x.C.L("IdEmpresa") || emp == null) throw new Falla("No perteneces a la empresa indicada.", 403);
            return emp.Por("CategoriasRh", "Id", x.QL("idCategoria"))?["Documentos"] ?? new JsonArray();
        });

        M("GET", "api/v1/relojchecador/revisaenrolamiento", Token, x =>
        {
            x.Propio(x.QL("idUser"));
            return e.Documentos.ContainsKey($"{x.Id}:rostro") ? Ok(null, "Enrolamiento completo.") : new { Error = true, Message = "Aún no completas el enrolamiento facial.", Result = (object)null };
        });
        M("POST", "api/v1/relojchecador/completaenrolamiento", Token, x =>
        {
            x.Propio(x.B.L("IdUser"));
            var selfie = x.Bytes("Selfie");
            if (!Estado.Legible(selfie)) throw new Falla("La foto no es legible, tómala de nuevo.");
            e.Documentos[$"{x.Id}:rostro"] = selfie;
            return Ok(null, "Enrolamiento completado exitosamente.");
        });
        M("POST", "api/v1/relojchecador/valida", Token, x =>
        {
            x.Propio(x.QL("id_usuario"));
            var b = x.B;
            if (b.L("EmpresaId") != x.C.L("IdEmpresa")) throw new Falla("No perteneces a la empresa indicada.");
            var rostro = e.Documentos.GetValueOrDefault($"{x.Id}:rostro") ?? throw new Falla("Antes de registrar tu entrada o salida completa el enrolamiento.");
            var sim = Estado.Similitud(rostro, x.Bytes("Selfie"));
            if (sim < Estado.Umbral) throw new Falla($"Tu rostro no coincide con el registrado ({sim}%).");
            var entrada = b.S("OperacionChecador") == "1";
            if (entrada == x.C.B("EnTurno")) throw new Falla(entrada ? "Ya registraste tu entrada." : "Aún no registras tu entrada.");
            var ahora = DateTime.Now;
            string horas = null;
            if (!entrada)
            {
                var t = ahora - x.C.Fecha("EntradaTurno");
                horas = $"Horas trabajadas: {(int)t.TotalHours}:{t.Minutes:D2}";
            }
            (x.C["EnTurno"], x.C["EntradaTurno"]) = (entrada, entrada ? J.Fecha(ahora) : x.C.S("EntradaTurno"));
            x.C.A("Checadas").Add(new JsonObject { ["Tipo"] = entrada ? "Entrada" : "Salida", ["Fecha"] = J.Fecha(ahora), ["Latitud"] = b.S("Latitud"), ["Longitud"] = b.S("Longitud"), ["Ubicacion"] = b.S("Ubicacion"), ["Dispositivo"] = b.S("Dispositivo"), ["Similitud"] = sim, ["Horas"] = horas });
            return Ok(new { Horas = horas, Fecha = J.Fecha(ahora) }, entrada ? "Entrada registrada." : "Salida registrada.");
        });
    }
}
