/*
 * Gives subclasses a validation run: Validate clears ValidationDetails, calls the subclass's
 * ValidateSelf, stores the outcome in IsValid and raises change notifications for IsValid and
 * ValidationErrors.
 */
namespace HivModellingTool.Utils
{
    public abstract class ValidationBase : BindableBase
    {
        protected abstract void ValidateSelf();

        protected ValidationBase()
        {
            ValidationDetails = new ValidationDetails();
        }

        public ValidationDetails ValidationDetails { get; set; }

        public bool IsValid { get; private set; }

        public void Validate()
        {
            ValidationDetails.Clear();
            ValidateSelf();
            IsValid = ValidationDetails.IsValid;
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged("ValidationErrors");
        }
    }
}
