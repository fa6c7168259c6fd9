/*
 * A single step that callers run through Execute.
 */
namespace GARVARO.Framework
{
    public interface IAction
    {
        void Execute();
    }
}
