namespace EltaRo.Model
{
    public class LoadingStatus: ViewModelBase
    {
        private bool _isIndeterminate = true;
        private int _precentage;
        private string _status;
        public string Status { get => _status; set => SetProperty(ref _status, value); }
        public int Precentage { get => _precentage; set 
            {
                SetProperty(ref _precentage, value);
                IsIndeterminate = false;
            } }
        public bool IsIndeterminate { get => _isIndeterminate; set => SetProperty(ref _isIndeterminate, value); }
    }
}
