/*
 * Base for modules with an optional pre-init hook and required init, destroy and update steps.
 */
namespace SRUnity
{
    public abstract class ISimulatedRealityModule
    {
        public virtual void PreInitModule()
        {
        }

        public abstract void InitModule();
        public abstract void DestroyModule();
        public abstract void UpdateModule();
    }
}
