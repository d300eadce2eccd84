/*
 * Holds one object in the BindingTarget dependency property of a Freezable, so it can be declared
 * as a resource and bound like any dependency property.
 */
using System.Windows;

namespace HivModellingTool.Utils
{
    public class DataResource : Freezable
    {
        #region GetSet
        public object BindingTarget
        {
            get { return GetValue(BindingTargetProperty); }
            set { SetValue(BindingTargetProperty, value); }
        }
        #endregion

        #region DP
        public static readonly DependencyProperty BindingTargetProperty =
            DependencyProperty.Register("BindingTarget", typeof(object), typeof(DataResource), new UIPropertyMetadata(null));
        #endregion


        #region Freezable
        protected override Freezable CreateInstanceCore()
        {
            // New instances come from Activator on the runtime type, so subclasses need a public
            // parameterless constructor.
            return (Freezable)System.Activator.CreateInstance(GetType());
        }
        protected sealed override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
        }
        #endregion
    }
}
