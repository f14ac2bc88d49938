using System;

namespace Galvetix.Welnotra.Utils
{
    /// <summary>
    /// IDisposable whose ReleaseResources runs once, however often Dispose is called.
    /// </summary>
    public abstract class MyDisposable : IDisposable
    {
        private bool _disposed;

        protected abstract void ReleaseResources();

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            ReleaseResources();
            GC.SuppressFinalize(this);
        }
    }
}
