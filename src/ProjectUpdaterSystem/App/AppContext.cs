using Autofac;

namespace App
{
    /// <summary>
    /// Global container.
    /// </summary>
    public static class AppContext
    {
        /// <summary>
        /// Global app container for di.
        /// </summary>
        public static IContainer Container { get; private set; }

        /// <summary>
        /// Set app global container.
        /// </summary>
        public static void SetContainer(IContainer container)
        {
            // Container stays null until this is called, so set it before anything resolves from
            // it.
            Container = container;
        }
    }
}
