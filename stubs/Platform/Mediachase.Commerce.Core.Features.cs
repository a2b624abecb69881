// A plain stand-in of the platform's types in the namespace Mediachase.Commerce.Core.Features, written from how src/ uses them.
namespace Mediachase.Commerce.Core.Features
{
    public interface IFeatureSwitch
    {
        bool IsVNextWorkflowEnabled();
    }

    public class FeatureSwitch : IFeatureSwitch
    {
        public bool VNextWorkflowEnabled { get; set; }

        public bool IsVNextWorkflowEnabled()
        {
            return VNextWorkflowEnabled;
        }
    }
}
