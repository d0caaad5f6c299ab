/*
 * Contract with a single parameterless Setup method and no return value.
 */
namespace NorraZo.Core.Interfaces.Config
{
    public interface IAppSetup
    {
        void Setup();
    }
}
