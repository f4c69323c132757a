/*
 * Holds one value of T behind a private lock, so each get or set is atomic with respect to others.
 * A caller's read-then-write is still two separate locked steps, not one.
 */
namespace AcsCore.MediaStreaming
{
    internal class Synchronized<T>
    {
        private readonly object syncRoot = new object();

        private T valueField;

        public Synchronized()
        {
            this.valueField = default(T);
        }

        public Synchronized(T valueField)
        {
            this.valueField = valueField;
        }

        public T Value
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.valueField;
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.valueField = value;
                }
            }
        }
    }
}
