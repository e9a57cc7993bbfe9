/*
 * Runs the client against an in-process HTTP/2 gRPC server, so the wire contracts, the Basic
 * credentials, the correlation header and the error mapping are all exercised. xUnit makes a new
 * instance of this class for every test, so each test builds its own server through
 * VoucherService.Build, starts it in InitializeAsync before the test body and disposes of it
 * afterwards. Vouchers held in memory therefore never carry over from one test to the next.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Voucher.Communication.Client.VoucherBases;
using Weltetor.Wildcat.Voucher.Service;
using Xunit;

namespace Weltetor.Wildcat.Voucher.Communication.Client.Tests;

/// <summary>
/// Each test starts the stand-in voucher service on a free loopback port, with the voucher bases of
/// its voucherbases.json, and calls it through VoucherBasesClient.
/// </summary>
public class VoucherBasesClientTests : IAsyncLifetime
{
    /// <summary>
    /// These ids must match voucherbases.json: Spring and Summer are bases of OutletId, LockedId is
    /// a locked basis of OutletId outside the listed period, and OtherOutletsBasisId must not be a
    /// basis of OutletId.
    /// </summary>
    private static readonly Guid OutletId = Guid.Parse("11111111-1111-1111-1111-111111111111");
    private static readonly Guid SpringId = Guid.Parse("aaaaaaaa-0000-0000-0000-000000000001");
    private static readonly Guid SummerId = Guid.Parse("aaaaaaaa-0000-0000-0000-000000000002");
    private static readonly Guid LockedId = Guid.Parse("aaaaaaaa-0000-0000-0000-000000000003");
    private static readonly Guid OtherOutletsBasisId = Guid.Parse("bbbbbbbb-0000-0000-0000-000000000001");

    private readonly XCorrelationIdProvider _correlationIdProvider = new() { CorrelationId = Guid.NewGuid() };
    /// <summary>
    /// Port 0 lets Kestrel pick a free port. The user name and password arrive as command-line
    /// configuration, and the service builds its expected Basic header from them.
    /// </summary>
    private readonly WebApplication _service = VoucherService.Build(["--urls", "http://127.0.0.1:0", "--UserName", "user", "--Password", "secret"]);

    public Task InitializeAsync() => _service.StartAsync();

    public async Task DisposeAsync() => await _service.DisposeAsync();

    /// <summary>
    /// Builds a fresh client per call. The host defaults to the service's single bound URL, which
    /// is known only after InitializeAsync has started the server.
    /// </summary>
    private IVoucherBasesClient Client(string password = "secret", string? host = null) => new VoucherBasesClient(
        Options.Create(new ClientOptions { Host = host ?? _service.Urls.Single(), UserName = "user", Password = password, TimeOut = 30 }),
        Log.Logger);

    [Fact]
    public async Task ListVoucherBasis_returns_the_outlets_bases_overlapping_the_period()
    {
        var response = await Client().ListVoucherBasis(OutletId, new DateTime(2026, 4, 1), new DateTime(2026, 6, 15), _correlationIdProvider, default);

        // The period from 1 April to 15 June 2026 must overlap exactly these two bases, in file
        // order, because Assert.Equal compares sequences item by item.
        Assert.Equal([SpringId, SummerId], response.VoucherBases.Select(basis => basis.Id));
    }

    [Fact]
    public async Task GetVoucherBasis_returns_the_basis_and_sends_the_correlation_id()
    {
        // Console output is redirected to capture the line the in-process service writes for the
        // x-correlation-id header it receives.
        var console = new StringWriter();
        Console.SetOut(console);

        var response = await Client().GetVoucherBasis(SpringId, OutletId, _correlationIdProvider, default);

        Assert.Equal(("Spring voucher", OutletId), (response.Name, response.OutletId));
        Assert.Contains($"X-Correlation-Id: {_correlationIdProvider.CorrelationId}", console.ToString());
    }

    [Fact]
    public async Task CreateVoucher_takes_the_voucher_basis_before_the_outlet()
    {
        // If the two ids were swapped, the service would look up OutletId as a basis and answer
        // NotFound.
        var response = await Client().CreateVoucher(SummerId, OutletId, _correlationIdProvider, default);

        Assert.NotEqual(Guid.Empty, response.VoucherId);
    }

    [Fact]
    public async Task CreateSettlementReportVoucher_returns_a_voucher()
    {
        // A new report id is used because the service allows only one voucher per outlet and
        // report pair for as long as the server runs.
        var response = await Client().CreateSettlementReportVoucher(Guid.NewGuid(), OutletId, _correlationIdProvider, default);

        Assert.NotEqual(Guid.Empty, response.VoucherId);
    }

    [Fact]
    public async Task GetVoucherBasisSalesStartDate_returns_the_date()
    {
        var response = await Client().GetVoucherBasisSalesStartDate(SpringId, OutletId, _correlationIdProvider, default);

        Assert.Equal(new DateTime(2026, 3, 15), response.SalesStartDate);
    }

    [Fact]
    public async Task Remote_errors_come_back_as_typed_exceptions()
    {
        var client = Client();
        var token = CancellationToken.None;

        // Each server status maps to its own type: Unauthenticated gives UnauthorizedException,
        // NotFound gives NotFoundException, and InvalidArgument (a start after the end) gives
        // BadRequestException. ThrowsAsync requires the exact type, not a subclass.
        await Assert.ThrowsAsync<UnauthorizedException>(() => Client("wrong").GetVoucherBasis(SpringId, OutletId, _correlationIdProvider, token));
        await Assert.ThrowsAsync<NotFoundException>(() => client.GetVoucherBasis(OtherOutletsBasisId, OutletId, _correlationIdProvider, token));
        await Assert.ThrowsAsync<BadRequestException>(() => client.ListVoucherBasis(OutletId, new DateTime(2026, 7, 1), new DateTime(2026, 6, 1), _correlationIdProvider, token));

        // The service answers Unavailable with the basis id and the time left in the trailer, and
        // the client turns these into LockedException. This passes only while the file's
        // LockedUntil lies in the future; otherwise the voucher would be created.
        var locked = await Assert.ThrowsAsync<LockedException>(() => client.CreateVoucher(LockedId, OutletId, _correlationIdProvider, token));
        Assert.Equal(LockedId, locked.ObjectId);
        Assert.True(locked.Timeout > TimeSpan.Zero);

        var reportId = Guid.NewGuid();
        await client.CreateSettlementReportVoucher(reportId, OutletId, _correlationIdProvider, token);
        // A second voucher for the same report gets AlreadyExists, which arrives as exactly
        // RequestException (not a subclass) carrying FailedDependency.
        var repeated = await Assert.ThrowsAsync<RequestException>(() => client.CreateSettlementReportVoucher(reportId, OutletId, _correlationIdProvider, token));
        Assert.Equal(HttpStatusCode.FailedDependency, repeated.StatusCode);

        // An error without the trailer, here from a port where nothing listens.
        var failed = await Assert.ThrowsAsync<RequestException>(() => Client(host: "http://127.0.0.1:1").GetVoucherBasis(SpringId, OutletId, _correlationIdProvider, token));
        // A connection failure is reported with the same FailedDependency status as the unmapped
        // AlreadyExists above.
        Assert.Equal(HttpStatusCode.FailedDependency, failed.StatusCode);
    }
}
