// Stand-in for the voucher service, which can't be had here: an ASP.NET Core code-first gRPC server
// (plain HTTP/2 on the loopback URL given with --urls) serving IVoucherBasesService over the voucher
// bases of a JSON file (setting VoucherBases, by default voucherbases.json beside it) and vouchers
// kept in memory. Settings UserName and Password are the only Basic credentials it lets in.
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weltetor.Wildcat.Voucher.Communication.Client;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.Detail;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailList;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailSalesStartDate;

namespace Weltetor.Wildcat.Voucher.Service;

public class VoucherService : IVoucherBasesService
{
    private readonly List<(DetailVoucherBasisQueryResponse Basis, DateTime? LockedUntil)> _bases;
    private readonly string _authorization;
    private readonly ConcurrentDictionary<Guid, Guid> _voucherBasisIdByVoucherId = new();
    private readonly ConcurrentDictionary<(Guid OutletId, Guid SettlementReportId), Guid> _settlementReportVouchers = new();

    public VoucherService(IConfiguration configuration)
    {
        var file = configuration["VoucherBases"] ?? Path.Combine(AppContext.BaseDirectory, "voucherbases.json");
        _bases = JArray.Parse(File.ReadAllText(file))
            .Select(basis => (basis.ToObject<DetailVoucherBasisQueryResponse>()!, (DateTime?)basis["LockedUntil"]))
            .ToList();
        _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{configuration["UserName"]}:{configuration["Password"]}"));
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(endpoint => endpoint.Protocols = HttpProtocols.Http2));
        builder.Services.AddCodeFirstGrpc();
        builder.Services.AddSingleton<VoucherService>();
        var app = builder.Build();
        app.MapGrpcService<VoucherService>();
        return app;
    }

    public static Task Main(string[] args) => Build(args).RunAsync();

    public Task<DetailListVoucherBasisQueryResponse> GetVoucherBases(DetailListVoucherBasisQuery query, CallContext context = default)
    {
        Authorize(context);
        if (query.PublishedStartDate > query.PublishedEndDate)
        {
            throw Error(StatusCode.InvalidArgument, "The published start date lies after the end date.");
        }

        var response = new DetailListVoucherBasisQueryResponse();
        response.VoucherBases.AddRange(_bases.Select(b => b.Basis).Where(basis => basis.OutletId == query.OutletId
            && basis.PublishedStartDate <= query.PublishedEndDate && basis.PublishedEndDate >= query.PublishedStartDate));
        return Task.FromResult(response);
    }

    public Task<DetailVoucherBasisQueryResponse> GetVoucherBasis(DetailVoucherBasisQuery query, CallContext context = default)
        => Task.FromResult(Find(query.Id, query.OutletId, context).Basis);

    public Task<DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(DetailSalesStartDateQuery query, CallContext context = default)
        => Task.FromResult(new DetailSalesStartDateResponse(Find(query.Id, query.OutletId, context).Basis.SalesStartDate));

    public Task<CreateVoucherCommandResponse> CreateVoucher(CreateVoucherCommand command, CallContext context = default)
    {
        var (basis, lockedUntil) = Find(command.VoucherBasisId, command.OutletId, context);
        var timeLeft = lockedUntil - DateTime.UtcNow;
        if (timeLeft > TimeSpan.Zero)
        {
            throw Error(StatusCode.Unavailable, $"Voucher basis {basis.Id} is locked.", basis.Id, timeLeft);
        }

        var voucherId = Guid.NewGuid();
        _voucherBasisIdByVoucherId[voucherId] = basis.Id;
        return Task.FromResult(new CreateVoucherCommandResponse(voucherId));
    }

    public Task<CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(CreateSettlementReportVoucherCommand command, CallContext context = default)
    {
        Authorize(context);
        var voucherId = Guid.NewGuid();
        if (!_settlementReportVouchers.TryAdd((command.OutletId, command.SettlementReportId), voucherId))
        {
            throw Error(StatusCode.AlreadyExists, $"Settlement report {command.SettlementReportId} has a voucher already.");
        }

        return Task.FromResult(new CreateSettlementReportVoucherCommandResponse(voucherId));
    }

    private (DetailVoucherBasisQueryResponse Basis, DateTime? LockedUntil) Find(Guid id, Guid outletId, CallContext context)
    {
        Authorize(context);
        var found = _bases.FirstOrDefault(b => b.Basis.Id == id && b.Basis.OutletId == outletId);
        return found.Basis is null ? throw Error(StatusCode.NotFound, $"Voucher basis {id} of outlet {outletId} not found.") : found;
    }

    private void Authorize(CallContext context)
    {
        var headers = context.ServerCallContext!.RequestHeaders;
        Console.WriteLine($"X-Correlation-Id: {headers.GetValue("x-correlation-id") ?? "none"}");
        if (headers.GetValue("authorization") != _authorization)
        {
            throw Error(StatusCode.Unauthenticated, "Wrong user name or password.");
        }
    }

    /// <summary>
    /// The client types the error from the JSON of its ExceptionModel in the applicationexception trailer.
    /// </summary>
    private static RpcException Error(StatusCode statusCode, string message, Guid objectId = default, TimeSpan? timeout = null)
    {
        var exceptionModel = new ExceptionModel
        {
            Message = message,
            ObjectId = objectId,
            ObjectType = timeout is null ? null : typeof(DetailVoucherBasisQueryResponse),
            Timeout = timeout,
        };
        return new RpcException(new Status(statusCode, message), new Metadata { { "applicationexception", JsonConvert.SerializeObject(exceptionModel) } });
    }
}
