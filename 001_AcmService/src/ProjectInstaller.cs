/*
 * Sets up the installer for the Windows service: it runs the designer setup, names the service
 * after the product display name, and adds extra service dependencies on old Windows versions.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using AcmConfig.ApplicationSettings;
using CA.Core.OS;
using CA.Core.ApplicationSettings;
using System.Collections.Generic;

namespace AcmService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        /// <summary>
        /// ProjectInstaller constructor
        /// </summary>
        public ProjectInstaller()
        {
            // InitializeComponent creates serviceInstaller and its base dependency list, so it
            // must run before both are used below.
            InitializeComponent();
            IProductInformation productInformation = new AcmProductInformation(CA.Core.AxisProductType.Acm);
            serviceInstaller.ServiceName = productInformation.ProductDisplayName;

            IList<string> additionalService = new List<string>();
            // On XP the list becomes winmgmt, RasMan, HTTPFilter; on Vista it becomes winmgmt,
            // RasMan; on later versions it stays winmgmt only.
            if (WindowsVersion.IsXP || WindowsVersion.IsServer2003 || WindowsVersion.IsVista)
            {
                additionalService.Add("RasMan");
            }
            if (WindowsVersion.IsXP)
            {
                additionalService.Add("HTTPFilter");
            }

            // Concat keeps the designer's dependencies first and appends the version-specific
            // ones.
            serviceInstaller.ServicesDependedOn = serviceInstaller.ServicesDependedOn.Concat(additionalService).ToArray();
        }
    }
}
