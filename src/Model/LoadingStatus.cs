/*
 * Carries a loading message and a percentage for a progress display. The bar starts indeterminate
 * and becomes determinate as soon as any percentage is set.
 */
namespace EltaRo.Model
{
    public class LoadingStatus: ViewModelBase
    {
        private bool _isIndeterminate = true;
        private int _percentage;
        private string _status;
        public string Status { get => _status; set => SetProperty(ref _status, value); }
        public int Percentage { get => _percentage; set 
            {
                SetProperty(ref _percentage, value);
                IsIndeterminate = false;
            } }
        public bool IsIndeterminate { get => _isIndeterminate; set => SetProperty(ref _isIndeterminate, value); }
    }
}
