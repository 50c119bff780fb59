/*
 * Loads a build date from an embedded text resource and a version string from AppVersion into
 * bindable properties for an About page. The constructor sets the title and wires LoadAboutCommand
 * to ExecuteLoadAboutCommand. The view must run that command to fill BuildDate and VersionNumber,
 * which stay empty until then. IsBusy keeps a second run from starting while one is in progress.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Xamarin.Forms;

using BracketMaster.Services;

namespace BracketMaster.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public Command LoadAboutCommand { get; set; }

        private string buildDate = string.Empty;
        public string BuildDate
        {
            get => buildDate;
            set => SetProperty(ref buildDate, value);
        }

        private string versionNumber = string.Empty;
        public string VersionNumber
        {
            get => versionNumber;
            set => SetProperty(ref versionNumber, value);
        }

        public AboutViewModel()
        {
            Title = "About";

            LoadAboutCommand = new Command(() => ExecuteLoadAboutCommand());
        }

        void ExecuteLoadAboutCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                string text = string.Empty;
                var assembly = typeof(AboutViewModel).GetTypeInfo().Assembly;
                string resourceID = "BracketMaster.HelpFiles.BuildDate.txt";
                // The manifest name must match the embedded file's namespace-qualified path; if
                // nothing matches, stream is null and text stays empty.
                Stream stream = assembly.GetManifestResourceStream(resourceID);
                if (stream != null)
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        text = reader.ReadToEnd();
                    }
                }
                // Parsing uses the current culture, so an empty or unparsable text throws here and
                // the catch only logs it; BuildDate keeps its old value and VersionNumber is not
                // set on that run.
                var dt = DateTime.Parse(text);
                BuildDate = dt.ToShortDateString();

                AppVersion appVersion = new AppVersion();
                VersionNumber = appVersion.GetVersion();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
