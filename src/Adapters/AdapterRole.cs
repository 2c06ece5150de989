/*
 * Lists whether an adapter serves the inbound side, the outbound side, or both.
 */
namespace ProtocolConversion.Abstractions.Adapters;

/// <summary>协议适配器支持的应用场景。</summary>
public enum AdapterRole
{
    Inbound,
    Outbound,
    Both,
}
