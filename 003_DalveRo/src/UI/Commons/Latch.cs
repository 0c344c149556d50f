/*
 * A boolean flag that can be set and reset. With autoReset, each isLatched call also clears the
 * flag, so a single set is observed only once.
 */
namespace DalveRo.UI.Commons
{
    internal sealed class Latch
    {
        private bool fAutoReset;
        private bool fLatchOn;

        public Latch(bool autoReset)
        {
            fAutoReset = autoReset;
        }

        public bool isLatched()
        {
            // For example, with autoReset true, calling set and then isLatched twice returns true
            // and then false.
            bool ret = fLatchOn;
            if (fAutoReset)
            {
                fLatchOn = false;
            }
            return ret;
        }

        public void set()
        {
            fLatchOn = true;
        }

        public void reset()
        {
            fLatchOn = false;
        }
        
    }
}
