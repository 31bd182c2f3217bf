/*
 * A WPF dialog that gathers what an import needs: a source file path, a data type and an
 * encryption provider, all held in dependency properties so the caller can read them after the
 * dialog closes. The import command checks that the path names an existing file, saves application
 * settings and closes with DialogResult true, while the close command closes with false. Changing
 * the selected type resets encryption to None and disables the encryption choice.
 */
namespace PrideZa
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Forms;
	using System.Windows.Input;
	using System.Xml;
	using System.Xml.Serialization;
	using Galrador.UI;
	using PrideZa.Core;
	using PrideZa.DAL;
	using Microsoft.Win32;
	using MenuItem = System.Windows.Controls.MenuItem;
	using MessageBox = System.Windows.MessageBox;
	using Size = System.Drawing.Size;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;
	using System.Linq;

	public partial class WinImport : Window
	{
		public Constants.DataType FileType
		{
			get { return (Constants.DataType) GetValue(FileTypeProperty); }
			set { SetValue(FileTypeProperty, value); }
		}

		/// <summary>
		/// SQLite is not among the listed types, so the parameterless constructor leaves no entry
		/// selected.
		/// </summary>
		public static DependencyProperty FileTypeProperty =
			DependencyProperty.Register("FileType", typeof (Constants.DataType), typeof (WinImport),
			                            new PropertyMetadata(Constants.DataType.SQLite));

		public string FileName
		{
			get { return Convert.ToString(GetValue(FileNameProperty)); }
			set { SetValue(FileNameProperty, value); }
		}

		public static DependencyProperty FileNameProperty =
			DependencyProperty.Register("FileName", typeof (string), typeof (WinImport), new PropertyMetadata(string.Empty));

		public EncryptionProviders EncryptionAlgorithm
		{
			get { return (EncryptionProviders) GetValue(EncryptionAlgorithmProperty); }
			set { SetValue(EncryptionAlgorithmProperty, value); }
		}

		public static DependencyProperty EncryptionAlgorithmProperty =
			DependencyProperty.Register("EncryptionAlgorithm", typeof (EncryptionProviders), typeof (WinImport),
			                            new PropertyMetadata(EncryptionProviders.None));

		/// <summary>
		/// The encryption box is filled from the names of EncryptionProviders, and the type list
		/// from a dictionary of three DataType values, each paired with its display label.
		/// </summary>
		public WinImport()
		{
			InitializeComponent();
			cboEncryption.ItemsSource = EnumBinder.EnumHelper.ToList<string>(typeof(EncryptionProviders));

			var fileTypeList = new Dictionary<Constants.DataType, string>
			                   	{
			                   		{Constants.DataType.Auto, I18nUtils.GetString("Strings", "Auto")},
			                   		{Constants.DataType.XML, I18nUtils.GetString("Strings", "LegacyXmlFile")},
			                   		{Constants.DataType.KeepassXml, "Keepass 2.x XML File"}
			                   	};
			lstType.ItemsSource = fileTypeList;

			// Filter parts alternate label and pattern, giving two entries: all files (*.*) first,
			// then XML files (*.xml).
			filenameChooser.FilterString = string.Format("{0}|*.*|{1} (*.xml)|*.xml", I18nUtils.GetString("Strings", "AllFiles"), I18nUtils.GetString("Strings", "XmlFiles"));
			filenameChooser.DefaultExtension = ".xml";
		}

		/// <summary>
		/// Chaining to this() builds both lists before FileType and EncryptionAlgorithm are
		/// assigned.
		/// </summary>
		public WinImport(Constants.DataType type, EncryptionProviders encryption)
			: this()
		{
			FileType = type;
			EncryptionAlgorithm = encryption;
		}

		private void StartImport(object sender, ExecutedRoutedEventArgs e)
		{
			// Settings are saved only when validation passes; on failure the dialog stays open
			// with DialogResult unset, so the user can correct the path.
			if (ValidateFilename())
			{
				Properties.Settings.Default.Save();
				DialogResult = true;
			}
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			// Closing this way leaves FileName and the other properties as they were, and settings
			// are not saved.
			DialogResult = false;
		}

		/// <summary>
		/// Shows at most one alert per call and returns false for a missing name, for a path with
		/// no existing file, or for any exception FileInfo throws, such as on a malformed path,
		/// whose message is shown.
		/// </summary>
		private bool ValidateFilename()
		{
			bool result = true;
			if (string.IsNullOrEmpty(FileName))
			{
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "FilenameRequired"), I18nUtils.GetString("Errors", "Error"));
				result = false;
			}
			else
			{
				try
				{
					var fi = new FileInfo(FileName);
					if (!fi.Exists)
					{
						DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "FileDoesNotExist"), I18nUtils.GetString("Errors", "FileNotFound"));
						result = false;
					}
				}
				catch (Exception ex)
				{
					DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
					result = false;
				}
			}
			return result;
		}

		private void lstType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Every type change resets encryption to None and disables the encryption box,
			// whatever type was picked.
			EncryptionAlgorithm = EncryptionProviders.None;
			cboEncryption.IsEnabled = false;
		}
	}
}
