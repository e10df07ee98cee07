// Stand-in for the Spine runtime's skeleton model (Spine.Skeleton, Slot, Attachment). A plain
// stand-in: no skeleton data is loaded, so every slot name exists and starts empty.
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        private readonly Dictionary<string, Slot> m_Slots = new Dictionary<string, Slot>();

        public bool FlipX { get; set; }

        public Slot FindSlot(string slotName)
        {
            if (!m_Slots.TryGetValue(slotName, out Slot slot))
            {
                slot = new Slot();
                m_Slots.Add(slotName, slot);
            }
            return slot;
        }

        // A null attachment name clears the slot.
        public void SetAttachment(string slotName, string attachmentName)
        {
            FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);
        }
    }

    public class Slot
    {
        internal Slot() { }

        public Attachment Attachment { get; internal set; }
    }

    public class Attachment
    {
        internal Attachment(string name) { Name = name; }

        public string Name { get; }
    }
}
