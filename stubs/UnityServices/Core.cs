// Stands in for Unity Gaming Services core (Unity.Services.Core): initialization only, no service is reached.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initialized
    }

    public class InitializationOptions
    {
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; } = ServicesInitializationState.Uninitialized;

        public static Task InitializeAsync() => InitializeAsync(new InitializationOptions());

        /// <summary>
        /// Completes at once; Unity's call runs asynchronously through an Initializing state.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options)
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}
