/*
 * Exercises the membership area as one signed-in client: tiles chosen by membership flags, coupons
 * and their barcode, insurance and assistance pages, and the discount network with likes, filters,
 * map, ratings and reports. The nested Ana class starts the server with a callback that can change
 * the seed data before the phone signs in. It then exposes the live JSON nodes for client 1001 and
 * membership 1, so tests can assert on what the server stored. Actions that reach the server in
 * the background are checked with WaitFor rather than right after the tap.
 */
using System.Text.Json.Nodes;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Categorias;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.Categorias;
using Obverio.App.Banca.Views.Views.Controls;
using Estado = Server.Estado;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Membership, benefits and coupons, insurance, assistance, the discount network (as Ana).</summary>
[Collection(Telefono.Nombre)]
public class MembresiaTests
{
    /// <summary>The server (its data arranged first) and the app, signed in as Ana on her phone.</summary>
    sealed class Ana : IDisposable
    {
        public readonly BancaPhone Phone;
        public Estado Estado;
        /// <summary>
        /// Live nodes of client 1001 and membership 1. They are set inside the start callback, so
        /// datos can already use them.
        /// </summary>
        public JsonObject Cliente, Membresia;
        readonly IDisposable server;

        /// <summary>
        /// The estado part of Iniciar's result is discarded because the callback has already kept
        /// it in Estado.
        /// </summary>
        public Ana(Action<Ana> datos = null)
        {
            (Phone, server, _) = Telefono.Iniciar(e =>
            {
                (Estado, Cliente, Membresia) = (e, e.Cliente(1001), e.D.Por("Membresias", "Id", 1));
                // datos runs while the data is being arranged, before sign-in, so the flags and
                // coupons it changes are what the app first loads.
                datos?.Invoke(this);
            });
            Sesion.IniciarSesion(Phone);
        }

        /// <summary>
        /// Each test holds the fixture in a using declaration, so this stops the server when the
        /// test ends.
        /// </summary>
        public void Dispose() => server.Dispose();

        /// <summary>
        /// Looks a coupon up by Id in the live membership, so it reflects redemptions and folios
        /// the server has changed.
        /// </summary>
        public JsonObject Cupon(long id) => Membresia.Por("Cupones", "Id", id);

        /// <summary>The Membresía tab, past its splash.</summary>
        public void Membresia_()
        {
            Phone.Tab("Membresía");
            Phone.Ve("Mis Beneficios");
        }
    }

    [Fact]
    public void Membresia_muestra_los_mosaicos_de_sus_banderas_y_los_terminos_en_WebView()
    {
        // Switching Seguros off before sign-in hides only its tile; the other flagged tiles and
        // the membership number stay.
        using var a = new Ana(x => x.Membresia["Seguros"] = false);
        a.Membresia_();
        var pantalla = a.Phone.Show();
        Assert.Contains("MEM-000101", pantalla);
        foreach (var m in new[] { "Beneficios Especiales", "Asistencias", "Mis préstamos", "Mi trabajo", "Red de descuentos" }) Assert.Contains(m, pantalla);
        Assert.DoesNotContain("Seguros", pantalla);

        a.Phone.Tap("Términos y condiciones");
        a.Phone.En<WebViewPage>();
        a.Phone.Ve("(web: https://www.obverio.example/membresia/terminos.html)");
        // The page must have finished loading before the screen is read, so no loading text
        // remains.
        Assert.DoesNotContain("cargando", a.Phone.Show());
    }

    [Fact]
    public void Sin_membresia_solo_Beneficios_Especiales_y_los_terminos_avisan()
    {
        // IdMembresia 0 means no membership: only Beneficios Especiales shows, and the terms give
        // a notice instead of opening a page.
        using var a = new Ana(x => x.Cliente["IdMembresia"] = 0);
        a.Phone.Tab("Membresía");
        a.Phone.Ve("Beneficios Especiales");
        Assert.DoesNotContain("Red de descuentos", a.Phone.Show());
        a.Phone.Tap("Términos y condiciones");
        a.Phone.Ve("-Aun no cuentas con una membresía, contacta a tu administrador-");
        Assert.IsType<MembresiaPage>(a.Phone.CurrentPage);
    }

    [Fact]
    public void Obtener_cupon_da_folio_vigencia_y_codigo_128_el_servidor_lo_cuenta_y_el_beneficio_se_abre()
    {
        using var a = new Ana();
        a.Phone.Tap("Beneficios");
        a.Phone.Ve("Obtener cupón");
        a.Phone.Tap("Obtener cupón");
        a.Phone.Ve("Cupón obtenido");
        // Single: one tap records exactly one redemption, carrying the folio it was given.
        var redencion = Assert.Single(a.Cupon(601).O("Redenciones"));
        Assert.Equal("CINE-24A1", redencion.S("Folio"));
        // The folio handed out is taken from the coupon's pool, leaving four.
        Assert.Equal(4, a.Cupon(601).A("Folios").Count);

        a.Phone.Tap("Ok");
        a.Phone.Tap("Ver cupón disponible");
        a.Phone.Ve("CINE-24A1");
        a.Phone.Tap("Descargar imagen");
        a.Phone.Ve("ÌCINE-24A1!Î"); // Code 128: start B, the folio, its check character, stop
        // The validity date is the server's start date plus 120 days, formatted with the culture
        // in Estado.Mx.
        Assert.Contains("Vigencia: " + a.Estado.Arranque.AddDays(120).ToString("dd, MMMM, yyyy", Estado.Mx), a.Phone.Show());
        a.Phone.Tap("Cancelar");

        a.Phone.Tap("Descuentos en farmacias");
        a.Phone.En<BeneficioEspecialPage>();
        a.Phone.Ve("No. de Membresía: MEM-000101");
        a.Phone.Tap("Llamar");
        // Calls and links are only written to the phone's log, with the device prefix.
        Assert.Contains("(dispositivo) llama a 5555123405", a.Phone.Log);
        a.Phone.Tap("Términos y Condiciones");
        a.Phone.Ve("(web: https://www.obverio.example/beneficios/farmacias)");
    }

    [Fact]
    public void Cupon_rechazado_avisa_y_los_cupones_vencidos_no_se_muestran()
    {
        // VigenciaDias −1 expires coupon 602 so it is hidden, while 0 keeps 601 valid for the
        // current day.
        using var a = new Ana(x => (x.Cupon(602)["VigenciaDias"], x.Cupon(601)["VigenciaDias"]) = (-1, 0)); // 601 ends today
        a.Phone.Tap("Beneficios");
        a.Phone.Ve("Obtener cupón");
        Assert.DoesNotContain("Café gratis", a.Phone.Show());

        // The lock on Candado keeps this edit from overlapping the server's own use of the same
        // JSON while it handles requests.
        lock (a.Estado.Candado) a.Cupon(601).A("Folios").Clear(); // the last folios went to others meanwhile
        a.Phone.Tap("Obtener cupón");
        a.Phone.Ve("Ocurrio un problema al obtener el cupón");
        // A failed obtain records no redemption.
        Assert.Empty(a.Cupon(601).O("Redenciones"));
    }

    [Fact]
    public void Seguro_con_coberturas_llamada_enlace_y_terminos()
    {
        const string Terminos = "https://www.obverio.example/seguros/gma-terminos.pdf?plan=plus&v=2";
        // Puts a terms URL with a query string in place of the seeded one, and the web view must
        // receive it unchanged.
        using var a = new Ana(x => x.Membresia.Por("SegurosLista", "Id", 802)["Url"] = Terminos);
        a.Phone.Tap("Seguros");
        a.Phone.Tap("Gastos médicos por accidente");
        a.Phone.En<SeguroPage>();
        a.Phone.Ve("Hasta $20,000.00 por evento.");
        a.Phone.Tap("Llamar");
        a.Phone.Tap("Abrir enlace");
        Assert.Contains("(dispositivo) llama a 5555123402", a.Phone.Log);
        Assert.Contains("(dispositivo) abre https://www.obverio.example/seguros/reembolso", a.Phone.Log);
        a.Phone.Tap("Términos y Condiciones");
        a.Phone.Ve($"(web: {Terminos})");
    }

    [Fact]
    public void Asistencia_con_llamada_y_terminos()
    {
        const string Terminos = "https://www.obverio.example/membresia/vial.html?zona=CDMX&v=2";
        // The same kind of check for an assistance, whose page shows its description, a call
        // action and its own terms URL.
        using var a = new Ana(x => x.Membresia.Por("AsistenciasLista", "Id", 902)["Url"] = Terminos);
        a.Phone.Tap("Asistencias");
        a.Phone.Tap("Asistencia vial");
        a.Phone.En<AsistenciaPage>();
        a.Phone.Ve("Dos servicios de grúa al año, hasta 50 km.");
        a.Phone.Tap("Llamar");
        Assert.Contains("(dispositivo) llama a 5555123404", a.Phone.Log);
        a.Phone.Tap("Términos y Condiciones");
        a.Phone.Ve($"(web: {Terminos})");
    }

    [Fact]
    public void Tarjetas_cercanas_like_al_deslizar_y_categorias_con_sus_marcas()
    {
        using var a = new Ana(x => x.Cliente.A("Likes").Add(1L)); // Cafetería La Esquina, a favourite
        a.Membresia_();
        a.Phone.Tap("Red de descuentos");
        a.Phone.Ve("Cine Plaza Reforma"); // nearest to the phone first
        // A right swipe likes the front card, which is the nearest one, and the server adds it, so
        // Likes grows to two.
        a.Phone.Swipe("", right: true);
        Assert.True(a.Phone.WaitFor(() => a.Cliente.A("Likes").Count == 2), a.Phone.Show());
        a.Phone.Swipe("", right: false); // Cafetería La Esquina: no longer liked
        a.Phone.Ve("Tacos El Güero");
        Assert.True(a.Phone.WaitFor(() => a.Cliente.A("Likes").Count == 1), a.Phone.Show());
        // After liking the first card and unliking discount 1, the one like left is 5, so the
        // first card was discount 5.
        Assert.Equal(5, (long)a.Cliente.A("Likes")[0]);

        a.Phone.Tap("BtnCategorias");
        a.Phone.En<CategoriasPage>();
        // Typing sal filters the categories so Salud can be tapped.
        a.Phone.Type("Buscar", "sal");
        a.Phone.Tap("Salud");
        a.Phone.En<DetalleCategoriaPage>();
        a.Phone.Ve("2 marcas; Laboratorio Clínico Vida; Farmacia Salud");
        // The detail lists each brand with its distance from the phone's location.
        Assert.Contains("a 4.25 km", a.Phone.Show());
        a.Phone.Tap("Farmacia Salud");
        a.Phone.En<RedDescuentoPage>();
        a.Phone.Ve("Av. Coyoacán 1435, Del Valle");
    }

    [Fact]
    public void Filtro_por_subcategoria_punto_del_mapa_y_sin_coincidencias()
    {
        using var a = new Ana();
        a.Phone.Tap("Ver categorías");
        a.Phone.Ve("Cine Plaza Reforma");
        // U+E93D opens the filter; provider, category and subcategory together narrow the list to
        // laboratories only.
        a.Phone.Tap("U+E93D");
        a.Phone.Pick("Proveedor", "Red Salud+");
        a.Phone.Pick("Categorias", "Salud");
        a.Phone.Pick("Subcategoría", "Laboratorios");
        a.Phone.Tap("Buscar");
        a.Phone.Ve("Laboratorio Clínico Vida");
        Assert.DoesNotContain("Farmacia Salud", a.Phone.Show());

        a.Phone.Tap("U+E93D");
        // A name that matches nothing gives a notice instead of a list.
        a.Phone.Type("Introduce un comercio", "Zapatería");
        a.Phone.Tap("Buscar");
        a.Phone.Aviso("No se encontrarón coincidencias");

        a.Phone.Tap("U+E954");
        a.Phone.En<MapPage>();
        // Run moves the phone's map point, and choosing it reloads the cards around the new
        // coordinates, dropping the ones near the old point.
        a.Phone.Run("mapa 20.6767 -103.3475"); // Guadalajara
        a.Phone.Tap("Elegir Ubicación");
        a.Phone.Ve("Tortas La Central");
        Assert.DoesNotContain("Cine Plaza Reforma", a.Phone.Show());
    }

    [Fact]
    public void Like_mapa_y_cupon_sin_calificacion_previa_con_imagen_y_calificacion()
    {
        using var a = new Ana();
        a.Phone.Tap("Tacos El Güero");
        a.Phone.En<RedDescuentoPage>();
        // U+E947 likes the open discount, 2, which becomes the client's only like.
        a.Phone.Tap("U+E947");
        a.Phone.Ve("Descuento guardado como favorito");
        Assert.Equal(2, (long)Assert.Single(a.Cliente.A("Likes")));
        a.Phone.Tap("Ok");
        a.Phone.Tap("Cómo llegar");
        // Cómo llegar logs a map request at the discount's coordinates.
        Assert.Contains("(dispositivo) mapa en 19.427, -99.1677", a.Phone.Log);

        a.Phone.Tap("Ver cupón");
        a.Phone.Ve("¿Canjeaste el cupón?");
        // A discount with no earlier rating still opens the redemption question without an error.
        Assert.DoesNotContain("Ocurrió un error", a.Phone.Show());
        a.Phone.Tap("(imagen)");
        a.Phone.En<ImagePage>();
        a.Phone.Back();
        a.Phone.Tap("Sí");
        a.Phone.Tap("Calificacion @3"); // the third star
        a.Phone.Tap("Calificar");
        Assert.True(a.Phone.WaitFor(() => a.Cliente.O("Calificaciones").Any()), a.Phone.Show());
        var cal = Assert.Single(a.Cliente.O("Calificaciones"));
        // The rating is stored with the discount's Id and the star number as a string.
        Assert.Equal((2L, "3"), (cal.L("IdDescuento"), cal.S("Calificacion")));
    }

    [Fact]
    public void Calificacion_previa_se_actualiza_y_el_reporte_pide_foto_y_comentario()
    {
        // Seeds an earlier rating: Id 77, three stars, for discount 1.
        using var a = new Ana(x => x.Cliente.A("Calificaciones").Add(new JsonObject { ["Id"] = 77, ["IdDescuento"] = 1, ["Calificacion"] = "3" }));
        a.Phone.Tap("Cafetería La Esquina");
        a.Phone.Tap("Ver cupón");
        a.Phone.Tap("Sí");
        a.Phone.Ve("Califica tu experiencia");
        // The five lines after the heading are the stars. Their first six characters are the glyph
        // code, with three of one kind for the earlier rating of 3 and two of the other.
        var estrellas = a.Phone.Show().Split('\n').SkipWhile(l => l != "Califica tu experiencia").Skip(1).Take(5);
        Assert.Equal(new[] { "U+E981", "U+E981", "U+E981", "U+E96C", "U+E96C" }, estrellas.Select(l => l[..6]));
        a.Phone.Tap("U+E96C");
        a.Phone.Tap("Calificar");
        // The update keeps the record's Id 77 and changes only its value, so there is still
        // exactly one rating.
        Assert.True(a.Phone.WaitFor(() => a.Cliente.O("Calificaciones").Single().S("Calificacion") == "5"), a.Phone.Show());
        Assert.Equal(77, a.Cliente.O("Calificaciones").Single().L("Id"));

        a.Phone.Back();
        a.Phone.Tap("Cafetería La Esquina");
        a.Phone.Tap("Ver cupón");
        // No leads to the report form, where Enviar checks for the photo first and then the
        // comment.
        a.Phone.Tap("No");
        a.Phone.Tap("Enviar");
        a.Phone.Aviso("Suba la foto para continuar");
        var foto = Path.Combine(a.Phone.DataDir, "ticket.png");
        // Writes bytes from a base64 literal to a file in the phone's data directory to serve as
        // the photo. Its length is what the report must record.
        File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
        a.Phone.Tap("Tomar una foto");
        a.Phone.Photo(foto);
        a.Phone.Ve("[Actualizar foto]");
        a.Phone.Tap("Enviar");
        a.Phone.Aviso("Escriba su comentario para continuar");
        a.Phone.Type("Escribe tu comentario", "No respetaron el descuento");
        a.Phone.Tap("Enviar");
        Assert.True(a.Phone.WaitFor(() => a.Estado.D.O("Reportes").Any()), a.Phone.Show());
        var r = a.Estado.D.O("Reportes").Single();
        // The report keeps type 1, the comment, discount 1 and an image size equal to the file
        // written above.
        Assert.Equal(("1", "No respetaron el descuento", 1L, new FileInfo(foto).Length), (r.S("TipoReporte"), r.S("ComentarioReporte"), r.L("IdDescuento"), r.L("TamanoImagen")));
    }
}
