// The library's example: makes the five calls through IVoucherBasesClient with a new correlation
// id, printing each result as JSON, or the exception's type and message.
// Arguments: host user-name password outlet-id voucher-basis-id settlement-report-id start-date end-date
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Voucher.Communication.Client;
using Weltetor.Wildcat.Voucher.Communication.Client.VoucherBases;

// Parses the eight positional arguments, builds one client with a TimeOut of 30, and makes one
// correlation id that all five calls share. It then runs the calls in turn through Print, which
// catches each failure so that a failing call does not stop the later ones. A missing argument, or
// an id or date that will not parse, throws here before any call is made.
var options = Options.Create(new ClientOptions { Host = args[0], UserName = args[1], Password = args[2], TimeOut = 30 });
var (outletId, voucherBasisId, settlementReportId) = (Guid.Parse(args[3]), Guid.Parse(args[4]), Guid.Parse(args[5]));
var (publishedStartDate, publishedEndDate) = (DateTime.Parse(args[6]), DateTime.Parse(args[7]));
var correlationIdProvider = new XCorrelationIdProvider { CorrelationId = Guid.NewGuid() };
var token = CancellationToken.None;

// using var disposes the client when the top-level statements end, which is after all five awaited
// calls.
using var voucherBasesClient = new VoucherBasesClient(options, new LoggerConfiguration().WriteTo.Console().CreateLogger());
// Calls go through the interface type, and the concrete variable is kept only so the client can be
// disposed.
IVoucherBasesClient client = voucherBasesClient;

await Print("ListVoucherBasis", () => client.ListVoucherBasis(outletId, publishedStartDate, publishedEndDate, correlationIdProvider, token));
await Print("GetVoucherBasis", () => client.GetVoucherBasis(voucherBasisId, outletId, correlationIdProvider, token));
await Print("CreateVoucher", () => client.CreateVoucher(voucherBasisId, outletId, correlationIdProvider, token));
await Print("CreateSettlementReportVoucher", () => client.CreateSettlementReportVoucher(settlementReportId, outletId, correlationIdProvider, token));
await Print("GetVoucherBasisSalesStartDate", () => client.GetVoucherBasisSalesStartDate(voucherBasisId, outletId, correlationIdProvider, token));

// run is a factory rather than a started task, so the client call begins inside the try: an
// exception thrown synchronously by the client method is caught and printed just like one raised
// while awaiting it.
static async Task Print<T>(string call, Func<Task<T>> run)
{
    try
    {
        Console.WriteLine($"{call}: {JsonConvert.SerializeObject(await run())}");
    }
    catch (Exception exception)
    {
        Console.WriteLine($"{call}: {exception.GetType().Name}: {exception.Message}");
    }
}
