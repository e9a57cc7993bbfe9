/*
 * Base for gRPC clients: each instance opens one channel to the configured host, and subclasses
 * create service proxies on it. Each call gets a CallContext carrying Basic credentials, an
 * optional correlation id and a token that fires on timeout or on caller cancellation. Calls run
 * through ExecuteWithErrorHandlingAsync, which turns an RpcException into a typed exception, using
 * a JSON model from the "applicationexception" trailer when the server sends one. Dispose releases
 * the channel.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Voucher.Communication.Common;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using ProtoBuf.Grpc.Client;
using Serilog;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Voucher.Communication.Client;

public abstract class BaseClient : IDisposable
{
    protected Grpc.Net.Client.GrpcChannel _grpcChannel;
    private readonly ClientOptions _options;
    private readonly ILogger _logger;

    public BaseClient(IOptions<ClientOptions> options, ILogger logger)
    {
        if (options is null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        _options = options.Value;
        // Lets the channel use HTTP/2 without TLS, so Host may be a plain http address; the flag
        // is static and affects every client in the process.
        GrpcClientFactory.AllowUnencryptedHttp2 = true;
        _grpcChannel = Grpc.Net.Client.GrpcChannel.ForAddress(_options.Host);
        _logger = logger;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected ProtoBuf.Grpc.CallContext GetCallContext(IXCorrelationIdProvider correlationIdProvider, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Basic scheme value: for user "a" and password "b", the ASCII text "a:b" encodes to
        // "YTpi".
        var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_options.UserName}:{_options.Password}"));

        var headers = new Grpc.Core.Metadata
        {
            { "Authorization", $"Basic {credentials}" },
        };

        if (correlationIdProvider.CorrelationId.HasValue)
        {
            headers.Add("X-Correlation-Id", correlationIdProvider.CorrelationId.ToString()!);
        }

        // The timeout starts counting here, when the context is built, and the linked token fires
        // on whichever comes first: the timeout or the caller's token.
        var timeoutCts = new CancellationTokenSource();
        timeoutCts.CancelAfter(timeout);

        var linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);

        var callOptions = new Grpc.Core.CallOptions(headers: headers, cancellationToken: linkedCancellation.Token);
        return new ProtoBuf.Grpc.CallContext(callOptions);
    }

    protected async Task<T> ExecuteWithErrorHandlingAsync<T>(Func<Task<T>> call)
    {
        try
        {
            return await call.Invoke();
        }
        catch (Grpc.Core.RpcException rpcException)
        {
            HandleRpcException(rpcException);
            // Reached only when HandleRpcException returned, which happens when the trailer is
            // missing; an exception thrown inside this catch is not caught by the catch below, so
            // mapped exceptions are not logged here.
            throw new RequestException(HttpStatusCode.FailedDependency, rpcException.Message);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error executing call");
            throw;
        }
    }

    protected async Task ExecuteWithErrorHandlingAsync(Func<Task> call)
    {
        try
        {
            await call.Invoke();
        }
        catch (Grpc.Core.RpcException rpcException)
        {
            HandleRpcException(rpcException);
            throw new RequestException(HttpStatusCode.FailedDependency, rpcException.Message);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Error executing call");
            throw;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _grpcChannel?.Dispose();
        }
    }

    private void HandleRpcException(Grpc.Core.RpcException rpcException)
    {
        // gRPC metadata keys are stored in lowercase, so the key is matched in that form;
        // FirstOrDefault yields null when the trailer is absent.
        var exceptionMetadata = rpcException.Trailers.FirstOrDefault(m => m.Key == "applicationexception");

        if (exceptionMetadata is not null)
        {
            var exceptionModel = JsonConvert.DeserializeObject<ExceptionModel>(exceptionMetadata.Value)!;

            switch (rpcException.StatusCode)
            {
                case Grpc.Core.StatusCode.Cancelled:
                    // 499 has no named HttpStatusCode member, so the number is cast.
                    throw new RequestException((HttpStatusCode)499, exceptionModel.Message);
                case Grpc.Core.StatusCode.InvalidArgument:
                    throw new BadRequestException(exceptionModel.ErrorCode, exceptionModel.Message, exceptionModel.AdditionalData);
                case Grpc.Core.StatusCode.Unauthenticated:
                    throw new UnauthorizedException(exceptionModel.Message);
                case Grpc.Core.StatusCode.NotFound:
                    throw new NotFoundException(exceptionModel.ErrorCode, exceptionModel.Message);
                case Grpc.Core.StatusCode.Unavailable:
                    // Expects the model to carry ObjectType and Timeout for an Unavailable status.
                    throw new LockedException(exceptionModel.ObjectId, exceptionModel.ObjectType!, exceptionModel.Timeout!.Value);
                default:
                    throw new RequestException(HttpStatusCode.FailedDependency, exceptionModel.Message, exceptionModel);
            }
        }

        _logger.Error(rpcException, "Error executing call");
    }
}
