using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EltaRo.Dialogs
{
    /// <summary>
    /// Interaction logic for LoadingDialog.xaml
    /// </summary>
    public partial class LoadingDialog : UserControl
    {
        static LoadingDialog loading;
        static DialogSession session;
        /// <summary>
        /// Count of running jobs; only read or changed on the UI thread.
        /// </summary>
        int jobs = 0;
        public delegate void DoWork();
        DispatcherTimer timer;
        public LoadingDialog()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += Timer_Tick;
            DataContext = App.Loading;
            App.Loading.IsIndeterminate = true;
            App.Loading.Status = "Loading..";
        }

        /// <summary>
        /// Polls every 500 ms and closes the overlay once no job remains, so short jobs can still
        /// flash it briefly.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (jobs == 0)
            {
                timer.Stop();
                session?.Close();
            }
        }
        /// <summary>
        /// Runs doWork on a background thread under one shared overlay, then afterDone on the UI
        /// thread.
        /// </summary>
        public static void doJob(DoWork doWork, DoWork afterDone)
        {
            System.ComponentModel.BackgroundWorker bGWorker = new System.ComponentModel.BackgroundWorker();

            bGWorker.DoWork += delegate
            {
              
                App.Current.Dispatcher.Invoke(()=>
                {
                    if (loading == null)
                        loading = new LoadingDialog();
                    // Only a job that finds no overlay open opens one; later jobs just raise the
                    // count, and the running timer closes the overlay once the count is 0.
                    if (loading.jobs == 0 && (session == null || session.IsEnded))
                    {
                        DialogOpenedEventHandler dialogOpen = delegate (object sndr, MaterialDesignThemes.Wpf.DialogOpenedEventArgs eventArgs)
                        {
                            session = eventArgs.Session;
                        };
                        DialogHost.Show(loading, dialogOpen);
                        loading.timer.Start();
                    }
                    loading.jobs++;
                });
                // Runs off the UI thread, so doWork must marshal any UI access itself. A job that
                // throws is logged, and the overlay still closes.
                try
                {
                    doWork();
                }
                catch (Exception ex)
                {
                    App.Log(ex);
                }
                App.Current.Dispatcher.Invoke(() =>
                {
                    afterDone?.Invoke();
                    // Decremented after afterDone, so the overlay stays up while afterDone runs.
                    loading.jobs--;
                });
            };
            bGWorker.RunWorkerAsync();
        }
    }
}
