/*
 * Holds the progress of a conversion run for binding: the current phase out of all phases, the
 * current job out of all jobs, a status line, and whether a cancel control is shown. Every setter
 * goes through SetProperty, so bound views are notified of each change.
 */
using System.Windows;

namespace EltaRo.Model
{
    public class ConvertStatus: ViewModelBase
    {
        private int _phase, _phases, _job, _jobs;
        private string _status;
        private Visibility _cancelVisibility;
        
        /// <summary>
        /// The parameterless form keeps the cancel control visible.
        /// </summary>
        public ConvertStatus() : this(false) 
        {
        }

        public ConvertStatus(bool hideCancel)
        {
            _phase = 0;
            _phases = 0;
            _job = 0;
            _jobs = 0;
            // Goes through the property setter, so the starting visibility also raises a change
            // notification. Hidden keeps the control's layout space, unlike Collapsed.
            CancelVisibility = hideCancel ? Visibility.Hidden : Visibility.Visible;
        }
        
        public int Phase { get => _phase; set => SetProperty(ref _phase, value); }
        public int Phases { get => _phases; set => SetProperty(ref _phases, value); }
        public int Job { get => _job; set => SetProperty(ref _job, value); }
        public int Jobs { get => _jobs; set => SetProperty(ref _jobs, value); }
        public string Status { get => _status; set => SetProperty(ref _status, value); }
        public Visibility CancelVisibility { get => _cancelVisibility; set => SetProperty(ref _cancelVisibility, value); }
    }
}
