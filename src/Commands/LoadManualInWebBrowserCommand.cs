/*
 * Command built on the Modern UI CommandBase that overrides its OnExecute hook.
 */
using FirstFloor.ModernUI.Presentation;

namespace HivModellingTool.Commands
{
    public class LoadManualInWebBrowserCommand : CommandBase
    {
        protected override void OnExecute(object parameter)
        {
        }
    }
}
