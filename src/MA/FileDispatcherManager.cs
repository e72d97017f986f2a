using System.Windows.Forms;
using MA.Model.Network;
#if Presentation
using MA.UI;
using MA.UI.Presenters;
using MA.UI.PresentModels;
#endif
using MA.Utility;
using System.Collections.Generic;
using MA.Model;
using System.Security.Cryptography;

namespace MA
{
	class FileDispatcherManager
	{
		const int NumPrefetchers = 1;
		public event FileDispatcherBase.OnTransferProgressDelegate OnUploadProgress
		{
			add
			{
				dispatcher.OnUploadProgress += value;

				foreach (FileDispatcherPrefetcher p in prefetchers)
				{
					p.OnUploadProgress += value;
				}
			}
			remove
			{
				dispatcher.OnUploadProgress -= value;
				foreach (FileDispatcherPrefetcher p in prefetchers)
				{
					p.OnUploadProgress -= value;
				}
			}
		}

		FileDispatcher dispatcher;
		List<FileDispatcherPrefetcher> prefetchers = new List<FileDispatcherPrefetcher>();

		AbortableSleep abortableSleep = new AbortableSleep();


		/// <summary>
		/// costruttore
		/// </summary>
		public FileDispatcherManager()
		{
			dispatcher = new FileDispatcher();
			dispatcher.SetSleeper (abortableSleep);

			for (int i = 0; i < NumPrefetchers; i++)
			{
				FileDispatcherPrefetcher p = new FileDispatcherPrefetcher ();
				p.SetSleeper (abortableSleep);

				prefetchers.Add (p);
			}
		}

		/// <summary>
		/// Inizia il lavoro
		/// </summary>
		public void Launch()
		{
			BackupQueueManager.Instance.Aborting = false;

			dispatcher.Launch ();

			foreach (FileDispatcherPrefetcher p in prefetchers)
			{
				p.Launch();
			}
		}

		/// <summary>
		///  dimmi se il file è stato skippato
		/// </summary>
		public bool SkipFile(string path)
		{
			return dispatcher.SkipFile(path);
		}


        /// <summary>
        /// Esegue Abort del dispatcher e di tutti i prefetcher
        /// </summary>
		public void Abort()
		{
			BackupQueueManager.Instance.Aborting = true;

			dispatcher.Abort();

			foreach (FileDispatcherPrefetcher p in prefetchers)
			{
				p.Abort();
			}
		}

		/// <summary>
		/// centralizzata per permettere determinismo
		/// nella scelta del dispatcher qualunque esso sia
		/// </summary>
		public string GetServerResponseFor (string path)
		{
			return dispatcher.GetServerResponseFor (path);
		}


        /// <summary>
        /// Prende la velocità attuale di trasferimento tra chunks diversi
        /// del dispatcher
        /// </summary>
		public double CurrentBytesPerSecIntraTransfer
		{
			get
			{
				return dispatcher.CurrentBytesPerSecIntraTransfer;
			}
		}
        /// <summary>
        /// Tiene traccia dei file da fare skip
        /// </summary>
        /// <param name="path">path del file</param>
		public void SkipFileIfIsNotTheCurrent(string path)
		{
            dispatcher.SkipFileIfIsNotTheCurrent(path);
		}
        /// <summary>
        /// Fa in modo che il dispatcher si risvegli se era addormentato
        /// </summary>
		public void ResyncRestart()
		{
			dispatcher.ResyncRestart();
		}

        /// <summary>
        /// fa in modo che il thread si addormenti per un certo tempo
        /// </summary>
		public void ResyncPrepare()
		{
			dispatcher.ResyncPrepare();
		}

        /// <summary>
        /// Prende la velocità attuale del Dispatcher
        /// </summary>
		public double CurrentBytesPerSec
		{
			get
			{
				return dispatcher. CurrentBytesPerSec ;
			}
		}
	}
}
