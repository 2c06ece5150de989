/*
 * Defines audit storage: saving message snapshots taken at flow stages and querying them back with
 * filter criteria.
 */
namespace ProtocolConversion.Abstractions.Storage;

/// <summary>消息审计存储；Runtime 不依赖具体数据库。</summary>
public interface IMessageStore
{
    Task SaveAsync(StoredMessage message, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<StoredMessage>> QueryAsync(MessageQuery query, CancellationToken cancellationToken = default);
}
