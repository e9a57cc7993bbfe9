/*
 * Implements the voucher basis client over gRPC using the base class channel. Each method builds a
 * query or command from its arguments, creates an IVoucherBasesService proxy on the shared
 * channel, and sends the request inside ExecuteWithErrorHandlingAsync with a fresh call context.
 * As a result, every call carries credentials, the optional correlation id and the configured
 * timeout, and failures surface as the mapped exceptions.
 */
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateSettlementReportVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Commands.CreateVoucher;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.Detail;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailList;
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailSalesStartDate;
using Microsoft.Extensions.Options;
using ProtoBuf.Grpc.Client;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Voucher.Communication.Client.VoucherBases;
public class VoucherBasesClient : BaseClient, IVoucherBasesClient
{
    /// <summary>
    /// Per-call deadline taken from ClientOptions.TimeOut in seconds; for example, 30 gives a
    /// 30-second timeout, and 0 cancels each call at once.
    /// </summary>
    private readonly TimeSpan _timeout;

    public VoucherBasesClient(IOptions<ClientOptions> options, ILogger logger) : base(options, logger)
    {
        // Runs after the base constructor, which has already thrown ArgumentNullException for null
        // options.
        _timeout = TimeSpan.FromSeconds(options.Value.TimeOut);
    }

    public async Task<DetailListVoucherBasisQueryResponse> ListVoucherBasis(
        Guid outletId,
        DateTime publishedStartDate,
        DateTime publishedEndDate,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new DetailListVoucherBasisQuery(outletId, publishedStartDate, publishedEndDate);

        // A new proxy is created for each call; the proxies share the one channel.
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();

        return await ExecuteWithErrorHandlingAsync(
            async () =>
            {
                // The context is built inside the lambda, so its timeout starts just before the
                // request; any error from building it, such as one caused by a null provider, is
                // logged and rethrown by the wrapper.
                return await voucherBasesService.GetVoucherBases(
                    query,
                    GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
    }

    public async Task<DetailVoucherBasisQueryResponse> GetVoucherBasis(
        Guid id,
        Guid outletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var query = new DetailVoucherBasisQuery(id, outletId);

        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();

        return await ExecuteWithErrorHandlingAsync(
            async () =>
            {
                // Errors such as an unknown id arrive as the exceptions mapped in BaseClient, for
                // example NotFoundException for a NotFound status that carries the trailer.
                return await voucherBasesService.GetVoucherBasis(
                    query,
                    GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
    }

    public async Task<CreateVoucherCommandResponse> CreateVoucher(
        Guid voucherBasisId,
        Guid outletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();

        // The command takes the outlet id first and the basis id second, which is the reverse of
        // this method's parameter order.
        var command = new CreateVoucherCommand(outletId, voucherBasisId);

        return await ExecuteWithErrorHandlingAsync(
            async () =>
            {
                return await voucherBasesService.CreateVoucher(
                    command,
                    GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
    }

    public async Task<CreateSettlementReportVoucherCommandResponse> CreateSettlementReportVoucher(
        Guid settlementReportId,
        Guid outletId,
        IXCorrelationIdProvider correlationIdProvider,
        CancellationToken cancellationToken)
    {
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();

        // The outlet id again comes first, followed by the settlement report id.
        var command = new CreateSettlementReportVoucherCommand(outletId, settlementReportId);

        return await ExecuteWithErrorHandlingAsync(
            async () =>
            {
                return await voucherBasesService.CreateSettlementReportVoucher(
                    command,
                    GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
    }

    public async Task<DetailSalesStartDateResponse> GetVoucherBasisSalesStartDate(Guid id, Guid outletId, IXCorrelationIdProvider correlationIdProvider, CancellationToken cancellationToken)
    {
        var voucherBasesService = _grpcChannel.CreateGrpcService<IVoucherBasesService>();

        // Follows the same pattern as GetVoucherBasis, but the service returns only the basis's
        // sales start date.
        var query = new DetailSalesStartDateQuery(id, outletId);

        return await ExecuteWithErrorHandlingAsync(
            async () =>
            {
                return await voucherBasesService.GetVoucherBasisSalesStartDate(
                    query,
                    GetCallContext(correlationIdProvider, _timeout, cancellationToken));
            });
    }
}
