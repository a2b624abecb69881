// A plain stand-in of the platform's types in the namespace EPiServer.Events.ChangeNotification, written from how src/ uses them.
using System;
using System.Collections.Generic;
using System.Threading;

namespace EPiServer.Events.ChangeNotification
{
    public interface IChangeListener
    {
    }

    public interface IChangeListener<TChange, TKey> : IChangeListener
    {
        IEnumerable<TKey> NotifyChange(TChange before, TChange after);
    }

    public interface IRecoveryContext
    {
    }

    public interface IChangeProcessor<TKey>
    {
        string Name { get; }
        Guid ProcessorId { get; }
        int MaxBatchSize { get; }
        int MaxRetryCount { get; }
        TimeSpan RetryInterval { get; }
        IEnumerable<IChangeListener> Listeners { get; set; }
        bool ProcessItems(IEnumerable<TKey> items, CancellationToken cancellationToken);
        bool RecoverConsistency(IRecoveryContext recoveryContext);
    }
}
