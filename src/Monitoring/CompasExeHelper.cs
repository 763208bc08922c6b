/*
 * Prepares and starts a CompasMonitoring instance for an executable or embedded entry point. The
 * constructor records the run mode, chooses the startup arguments and installs a process-wide
 * certificate validation callback. SetPlatform then builds the monitoring object with the current
 * core options, and Start adds extra features and launches the application. SetPlatform must run
 * before Start, which otherwise dereferences a null monitoring object.
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Platform;
using ZalmeMex.OsPlatform;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Class that can be use to avoid boilerplate code in exe emulation or embedded startup file
    /// </summary>
    public class CompasExeHelper
    {
        private CoreFeaturesOptions _coreOptions;
        private CompasMonitoring _compasMonitoring;

        private readonly string[] _args;

        private static bool AcceptAllCertifications(
            object sender,
            X509Certificate certification,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // A name mismatch, a chain problem or a missing certificate each rejects the
            // connection.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public CompasMonitoring CompasMonitoring
        {
            get { return _compasMonitoring; }
        }

        public CoreFeaturesOptions CoreFeaturesOptions
        {
            get
            {
                // Created on first read, so options assigned or changed before SetPlatform are the
                // ones handed to CompasMonitoring; replacing them afterwards does not change the
                // instance already passed.
                if (_coreOptions == null)
                {
                    _coreOptions = new CoreFeaturesOptions();
                }
                return _coreOptions;
            }
            set { _coreOptions = value; }
        }

        public CompasExeHelper(string[] args, CompasMode compasMode)
        {
            // Set before IsEmulationMode is read just below.
            PlatformMgr.CompasMode = compasMode;
            if (PlatformMgr.IsEmulationMode)
            {
                // In emulation, a null or empty argument list is replaced by fixed defaults;
                // outside emulation, args is kept as given, even when null.
                if (args == null || args.Length == 0)
                    _args = new[] { "8080", "161", "LIST" };
                else
                    _args = args;
            }
            else
            {
                _args = args;
            }
            //server certificates are checked with the platform's default validation result
            ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
        }

        public void SetPlatform(IOsPlatform platform)
        {
            StartupMonitor.Log("new CompasMonitoring()");
            // Reading CoreFeaturesOptions here creates default options if none were set.
            _compasMonitoring = new CompasMonitoring(platform, CoreFeaturesOptions);
            StartupMonitor.Log("new CompasMonitoring() done");
        }

        public void Start(List<Features.Feature.ICompasFeatureExtender> listExtraFeatures)
        {
            if (listExtraFeatures != null)
            {
                foreach (Features.Feature.ICompasFeatureExtender extender in listExtraFeatures)
                {
                    // Extra features are added before StartApplication is called; a null list adds
                    // none.
                    _compasMonitoring.AddFeatures(extender);
                }
            }
            _compasMonitoring.StartApplication(_args);

            if (PlatformMgr.IsEmulationMode)
            {
                Console.WriteLine("\r\n");
                Console.WriteLine("\r\n");
                Console.WriteLine("Press Ctrl-c To Stop Application");
            }
        }
    }
}
