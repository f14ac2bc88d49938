namespace Galvetix.Welnotra.Utils.Threading
{
    /// <summary>
    /// A value that several threads read and replace under one lock.
    /// </summary>
    public class ThreadSafe<T>
    {
        private readonly object _lock = new object();
        private T _value;

        public ThreadSafe(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { lock (_lock) return _value; }
            set { lock (_lock) _value = value; }
        }
    }
}
