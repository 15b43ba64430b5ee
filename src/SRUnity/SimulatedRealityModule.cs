/*
 * Each ModuleType gets its own static instance, made with new() on first Instance access.
 */
namespace SRUnity
{
    public abstract class SimulatedRealityModule<ModuleType> : ISimulatedRealityModule where ModuleType : class, new()
    {
        private static ModuleType _instance;
        public static ModuleType Instance => _instance ??= new ModuleType();
    }
}
