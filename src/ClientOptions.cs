/*
 * Connection settings: gRPC host, Basic credentials and call timeout in seconds.
 */
namespace Weltetor.Wildcat.Voucher.Communication.Client;
public class ClientOptions
{
    public string Host { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    public double TimeOut { get; set; }
}
