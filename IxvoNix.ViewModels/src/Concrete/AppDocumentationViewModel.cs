/*
 * Drives a help viewer made of three fixed groups of paragraphs, each pointing to an HTML file
 * under Data\Help in the process's current directory. The constructor makes the first group and
 * its first paragraph current through the properties, without setting their IsSelected flags.
 * ChangeGroup and ChangeParagraph first clear the flag on the current item. For a non-null target
 * they then make it current and flag it, and changing group also moves to that group's first
 * paragraph.
 */
using IxvoNix.ViewModels.Misc;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete
{
	public class AppDocumentationViewModel : Base.ViewModelBase
	{
		private HelpGroup currentGroup;
		private HelpParagraph currentParagraph;
		public HelpGroup CurrentGroup
		{
			get => currentGroup;
			set => this.SetProperty(ref currentGroup, value);
		}
		public HelpParagraph CurrentParagraph
		{
			get => currentParagraph;
			set => this.SetProperty(ref currentParagraph, value);
		}

		public List<HelpGroup> Groups { get; }

		public AppDocumentationViewModel()
		{
			var app = new HelpGroup("IxvoNix - Podstawy", new List<HelpParagraph>
			{
				new HelpParagraph("Okno główne aplikacji", GetAbsoluteFilePath("MainWindow")),
				new HelpParagraph("Tworzenie nowego połączenia", GetAbsoluteFilePath("ConnectToDevice")),
				new HelpParagraph("Funkcje kontroli dostępu", GetAbsoluteFilePath("LoginOptions")),
				new HelpParagraph("Operacje na plikach konfiguracyjnych", GetAbsoluteFilePath("ConfigurationFiles")),
				new HelpParagraph("Odczyt/zapis danych z urządzenia", GetAbsoluteFilePath("WriteAndFetch"))
			});

			var devices = new HelpGroup("Urządzenia", new List<HelpParagraph>
			{
				new HelpParagraph("SC16 - Sygnalizacja centralna", GetAbsoluteFilePath("SC16Description"))
			});

			var modules = new HelpGroup("Moduły", new List<HelpParagraph>
			{
				new HelpParagraph("Moduł wejść dwustanowych", GetAbsoluteFilePath("MWEDescription"))
			});

			this.Groups = new List<HelpGroup>
			{
				app, devices, modules
			};

			this.CurrentGroup = this.Groups[0];
			this.CurrentParagraph = this.CurrentGroup.Paragraphs.FirstOrDefault();
		}

		public void ChangeGroup(HelpGroup nextGroup)
		{
			if (this.CurrentGroup != null)
			{
				this.CurrentGroup.IsSelected = false;
			}

			// A null target leaves the old group current but no longer flagged.
			if (nextGroup == null)
			{
				return;
			}

			this.CurrentGroup = nextGroup;
			this.CurrentGroup.IsSelected = true;

			// For a group with no paragraphs this passes null, so the old paragraph stays current
			// but unflagged.
			this.ChangeParagraph(this.CurrentGroup.Paragraphs.FirstOrDefault());

		}

		public void ChangeParagraph(HelpParagraph nextParagraph)
		{
			if (this.CurrentParagraph != null)
			{
				this.CurrentParagraph.IsSelected = false;
			}

			if (nextParagraph == null)
			{
				return;
			}

			this.CurrentParagraph = nextParagraph;
			this.CurrentParagraph.IsSelected = true;

		}


		/// <summary>
		/// The path is resolved against the working directory at call time, e.g. "MainWindow" gives
		/// currDir\Data\Help\MainWindow.html.
		/// </summary>
		private string GetAbsoluteFilePath(string fileName)
		{
			var currDir = Directory.GetCurrentDirectory();


			return currDir + @"\Data\Help\" + fileName + ".html";
		}

	}
}
