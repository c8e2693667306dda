// A till's day through the library: dotnet run --project example -- SERVER TOKEN
using Clients.General.HttpClient;
using Serilog;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;

// Server and token are the first two command-line arguments; with fewer arguments, args[0] or
// args[1] throws IndexOutOfRangeException before any request is sent.
var config = UniversalCommutatorConfig.Default;
config.Server = args[0];
config.Token = args[1];
var logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
// One logger serves both the fabric, whose HTTP clients log each exchange, and the client itself.
IUniversalCommunicatorClient client = new UniversalCommunicatorClient(new HttpClientFabric(logger), logger, config);

Console.WriteLine($"CheckStatus: {client.CheckStatus()}");
Console.WriteLine($"GetVersion: {client.GetVersion()}");
Console.WriteLine($"CasheNumber: {client.CasheNumber()}");
Console.WriteLine($"OpenZReport: {client.OpenZReport()}");

// The sale comes after OpenZReport because a sale needs an open shift; without one the client
// returns null, which the ?. reads below allow for.
var sale = client.Sale(Receipt(new SaleRequest(), new SaleItem { Name = "Хлеб", Barcode = "4780000000017", Price = 500000, Amount = 1 },
                                                  new SaleItem { Name = "Молоко", Barcode = "4780000000024", Price = 1200000, Amount = 1 }));
Console.WriteLine($"Sale: receipt {sale?.ReceiptSeq}, terminal {sale?.TerminalId}, fiscal sign {sale?.FiscalSign}, {sale?.DateTime}");

var (other, error) = client.SaleWithException(Receipt(new SaleRequest(), new SaleItem { Name = "Чай", Barcode = "4780000000031", Price = 800000, Amount = 1 }));
Console.WriteLine($"SaleWithException: receipt {other?.ReceiptSeq}, error {error ?? "none"}");

var refund = Receipt(new RefundSaleRequest(), new SaleItem { Name = "Хлеб", Barcode = "4780000000017", Price = 500000, Amount = 1 });
// The refund names the first sale by terminal, receipt number, time and fiscal sign; if that sale
// returned null, all four are null.
refund.Information = new RefundInformation { TerminalId = sale?.TerminalId, ReceiptSeq = sale?.ReceiptSeq, DateTime = sale?.DateTime, FiscalSign = sale?.FiscalSign };
Console.WriteLine($"Refund: {client.Refund(refund)}");

Console.WriteLine($"CloseZReport: {client.CloseZReport()}");

// The company's details and the items, paid in cash
static T Receipt<T>(T request, params SaleItem[] items) where T : SaleRequest
{
    foreach (var item in items)
    {
        item.VatPercent = 12;
        // VAT is taken out of a price that already includes 12%: 500000 * 12 / 112 = 53571.43,
        // which rounds to 53571.
        item.Vat = Math.Round(item.Price * 12 / 112m);
    }
    request.CompanyName = "ООО \"Пример\"";
    request.CompanyAddress = "г. Ташкент, ул. Примерная, 1";
    request.CompanyInn = "123456789";
    request.StaffName = "Кассир";
    // Cash paid is the sum of the prices, with Amount ignored: 500000 + 1200000 = 1700000 for the
    // first sale.
    request.SaleParams = new SaleParams { Items = items.ToList(), ReceivedCash = items.Sum(i => i.Price) };
    return request;
}
