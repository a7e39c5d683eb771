/*
 * The static Initialize method and the constructor both have empty bodies and are marked
 * NoInlining.
 */
namespace Startup {
    using System.Runtime.CompilerServices;

    internal class StartupHook
    {
        private static bool initialized;

        /// <summary>
        /// NoInlining keeps each call to this method as a real, separate call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StartupHook()
        {
        }
    }
}
