/*
 * Names the slot a deployment goes to; it is lowercased when sent.
 */
namespace GARVARO.Framework
{
    public enum DeploymentSlots
    {
        Production,
        Staging
    }
}
