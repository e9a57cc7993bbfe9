/*
 * Unlike the records, this class is built through its constructor, so an empty result deserializes
 * as an empty list rather than null.
 */
using Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.Detail;
using ProtoBuf;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Voucher.Communication.Common.V1.VoucherBases.V0.Queries.DetailList;

[ProtoContract]
public class DetailListVoucherBasisQueryResponse
{
    [ProtoMember(1)]
    public List<DetailVoucherBasisQueryResponse> VoucherBases { get; set; } = new();
}
