/*
 * Event-system message interface whose implementers handle NotifyChildDeath with its data.
 */
using UnityEngine.EventSystems;

namespace Drareria
{
    public interface VoxelBlockMessages : IEventSystemHandler
    {
        void NotifyChildDeath(VoxelBlockMessagesData data);
    }
}
