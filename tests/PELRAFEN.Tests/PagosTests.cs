/*
 * Drives the financing and installment screens as the default client, reading the rendered screen
 * text and checking stored payments through direct API calls. Each test starts its own app on a
 * new data folder, signs in, and opens a page from the side menu. Assertions match the text dump,
 * often with regexes whose \s+ spans the line breaks between a label and its values. The flow runs
 * from the installment list to the pay screen, its slider and help link, then through method
 * choice, the report form's checks and the payment history.
 */
namespace PELRAFEN.Tests;

public class PagosTests
{
    [Fact]
    public async Task FinanciamientoMuestraLasSolicitudesYSinSolicitudLasCategorias()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.MenuAsync();
        await telefono.TocarAsync("Financiamiento");
        var pantalla = await telefono.EsperarAsync("Solicitud en Curso");
        // The \s+ gaps let the title, plan, sent date and status sit on separate lines, and the
        // optional dot accepts the month abbreviation with or without a period.
        Assert.Matches(@"Solicitud en Curso\s+Bera SBR 2025\s+📅 Enviada: 01 oct\.? 2026\s+APROBADA", pantalla);
        Assert.Contains("12 cuotas de $ 95,00 QUINCENAL", pantalla);

        // A second client is created through the API with no application, so after restarting and
        // signing in as that client the financing page must show its empty state instead of the
        // application card.
        await Telefonos.CrearClienteAsync("pedro@correo.example", "Pedro2026");
        await telefono.ReiniciarAsync();
        await telefono.IngresarAsync("pedro@correo.example", "Pedro2026");
        await telefono.MenuAsync();
        await telefono.TocarAsync("Financiamiento");
        pantalla = await telefono.EsperarAsync("¿Aún no tienes solicitud?");
        Assert.DoesNotContain("Solicitud en Curso", pantalla);
        // Tapping a category from the empty state must list its models.
        await telefono.TocarAsync("Motos de Trabajo");
        await telefono.EsperarAsync("Empire Horse 150");
    }

    [Fact]
    public async Task LasCuotasSeMarcanPorLosPagosAprobadosConSuVencimiento()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.MenuAsync();
        await telefono.TocarAsync("Pagos");
        var pantalla = await telefono.EsperarAsync("Cuota 12");
        // Quincenal means a due date every half month (16/10, 31/10, 15/11, 30/11), so the first
        // two quotas read PAGADA, the next one due reads PENDIENTE and later ones read FUTURA.
        Assert.Matches(@"Cuota 1\s+Vence el 16/10/2026\s+\$ 95,00\s+PAGADA", pantalla);
        Assert.Matches(@"Cuota 2\s+Vence el 31/10/2026\s+\$ 95,00\s+PAGADA", pantalla);
        Assert.Matches(@"Cuota 3\s+Vence el 15/11/2026\s+\$ 95,00\s+PENDIENTE", pantalla);
        Assert.Matches(@"Cuota 4\s+Vence el 30/11/2026\s+\$ 95,00\s+FUTURA", pantalla);
        // Exactly one Pay button appears, only on the pending quota, so the tap below is
        // unambiguous and must open the payment of quota 3.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(pantalla, @"\(botón\) Pagar"));

        await telefono.TocarAsync("Pagar");
        pantalla = await telefono.EsperarAsync("Pago de la cuota 3 del plan Bera SBR 2025");
        Assert.Contains("Vence el 15/11/2026", pantalla);
    }

    [Fact]
    public async Task ElDeslizadorSumaCuotasConLaTasaYLaAyudaAbreWhatsApp()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.MenuAsync();
        await telefono.TocarAsync("Pagos");
        await telefono.TocarAsync("Pagar");
        // The pay screen starts on one quota: 99,75 is 95,00 plus the 5 percent implied by the
        // expected amounts, and the slider spans quotas 3 to 12, starting at 3.
        var pantalla = await telefono.EsperarAsync("Cuotas seleccionadas: 1");
        Assert.Contains("$ 99,75", pantalla);
        Assert.Contains("(deslizador 3–12) 3", pantalla);

        // Moving the slider to 5 selects quotas 3, 4 and 5, so the total is 3 × 99,75 = 299,25 and
        // the due date shown is that of quota 5, two half-months after 15/11.
        await telefono.DeslizarAsync("deslizador", 5);
        pantalla = await telefono.EsperarAsync("Cuotas seleccionadas: 3");
        Assert.Contains("$ 299,25", pantalla);
        Assert.Contains("Vence el 15/12/2026", pantalla);

        // The help button opens a WhatsApp link whose text names the selected range 3 to 5 and the
        // plan.
        await telefono.TocarAsync("Solicitar ayuda");
        await telefono.EsperarAsync("[abre] https://wa.me/580000000000?text=Pago%20de%20las%20cuotas%203%20a%205%20del%20plan%20Bera%20SBR%202025");
    }

    [Fact]
    public async Task ReportarUnPagoConBancoReferenciaYComprobanteLoDejaPendiente()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.MenuAsync();
        await telefono.TocarAsync("Pagos");
        await telefono.TocarAsync("Pagar");
        await telefono.EsperarAsync("Cuotas seleccionadas: 1");
        await telefono.TocarAsync("Ir a métodos de pago");
        await telefono.TocarAsync("Pago Móvil");
        // Choosing mobile payment shows the destination bank and phone before the report form.
        var pantalla = await telefono.EsperarAsync("Banco: Banco de Venezuela");
        Assert.Contains("Teléfono: 04141112233", pantalla);
        await telefono.TocarAsync("Ya pagué, reportar pago");
        await telefono.EsperarAsync("CONFIRMANDO PAGO VÍA");

        // Each incomplete submission must bring back the same requirement alert: first with only
        // the bank chosen, then with bank and reference but no receipt.
        await telefono.TocarAsync("Seleccionar Banco Origen");
        await telefono.TocarAsync("Banesco");
        await telefono.TocarAsync("ENVIAR REPORTE");
        await telefono.EsperarAsync("Selecciona el banco de origen, escribe la referencia y adjunta el comprobante");
        await telefono.TocarAsync("OK");

        await telefono.EscribirAsync("Número de Referencia", "775533");
        await telefono.TocarAsync("ENVIAR REPORTE");
        await telefono.EsperarAsync("Selecciona el banco de origen");
        await telefono.TocarAsync("OK");
        // This API read of the signed-in client's payments still counts 3, showing that neither
        // refused submission created a record.
        var pagos = await Telefonos.ConsultarAsync("/Pagos/Usuario/{id}");
        Assert.Equal(3, pagos.GetProperty("pagos").GetArrayLength());

        // Attaching a file through the picker supplies the last requirement, and the successful
        // report returns to the dashboard.
        await telefono.TocarAsync("Toca para adjuntar el comprobante");
        await telefono.TocarAsync("Seleccionar Archivo");
        await telefono.ResponderAsync(Telefonos.Archivo("capture.jpg"));
        await telefono.EsperarAsync("capture.jpg");
        await telefono.TocarAsync("ENVIAR REPORTE");
        await telefono.EsperarAsync("Tu pago fue reportado");
        await telefono.TocarAsync("OK");
        await telefono.EsperarAsync("TU RUTA A LA MOTO");

        // The stored record is found by its reference and must hold status P, the one-quota amount
        // 99,75 and quota number 3, the first one still pending.
        pagos = await Telefonos.ConsultarAsync("/Pagos/Usuario/{id}");
        var nuevo = pagos.GetProperty("pagos").EnumerateArray().Single(p => p.GetProperty("referencia").GetString() == "775533");
        Assert.Equal("P", nuevo.GetProperty("estatus").GetString());
        Assert.Equal(99.75m, nuevo.GetProperty("monto").GetDecimal());
        Assert.Equal(3, nuevo.GetProperty("numeroCuota").GetInt32());

        // The history tab must list the new report with its amount and a PENDIENTE label.
        await telefono.TocarAsync("Historial");
        pantalla = await telefono.EsperarAsync("Ref. 775533");
        Assert.Matches(@"Ref. 775533\s+\$ 99,75\s+PENDIENTE", pantalla);
    }
}
