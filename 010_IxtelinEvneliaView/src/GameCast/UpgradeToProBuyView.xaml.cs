/*
 * Drives entry of a four-part product key in the boxes tbKey1 to tbKey4, with links to a purchase
 * page and a hover-driven feature preview. A pasted key is caught on each box, checked against a
 * five-five-five-five alphanumeric pattern and split into the view model's Key1 to Key4. While the
 * user types, TextChanged removes non-alphanumeric input and moves focus forward when a box fills.
 * KeyDown moves focus back on Backspace in an empty box. The paste flags hold back those focus
 * jumps while a paste fills the boxes.
 */
namespace Ixtelin.Evnelia.View.GameCast
{
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Markup;
	using System.Windows.Navigation;
	using Ixtelin.Evnelia.ViewModel.GameCast;

	public partial class UpgradeToProBuyView : UserControl
	{
	    /// <summary>
	    /// True only during the assignments in OnPaste, so TextChanged leaves focus alone while the
	    /// boxes are being filled.
	    /// </summary>
	    private bool isPaste;

	    /// <summary>
	    /// Set by OnPaste and cleared the next time tbKey1 fills, which skips that one focus jump
	    /// to tbKey2.
	    /// </summary>
	    private bool isPaste1 = false;

		public UpgradeToProBuyView()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(this.UpgradeToProBuyView_Loaded);
			this.Unloaded += new RoutedEventHandler(this.UpgradeToProBuyView_Unloaded);
		}

		/// <summary>
		/// Paste handlers are added on Loaded and removed here, so a view that is loaded again does
		/// not collect duplicate handlers.
		/// </summary>
		private void UpgradeToProBuyView_Unloaded(object sender, RoutedEventArgs e)
		{
			DataObject.RemovePastingHandler(this.tbKey1, new DataObjectPastingEventHandler(this.OnPaste));
			DataObject.RemovePastingHandler(this.tbKey2, new DataObjectPastingEventHandler(this.OnPaste));
			DataObject.RemovePastingHandler(this.tbKey3, new DataObjectPastingEventHandler(this.OnPaste));
			DataObject.RemovePastingHandler(this.tbKey4, new DataObjectPastingEventHandler(this.OnPaste));
		}

		private void UpgradeToProBuyView_Loaded(object sender, RoutedEventArgs e)
		{
			DataObject.AddPastingHandler(this.tbKey1, new DataObjectPastingEventHandler(this.OnPaste));
			DataObject.AddPastingHandler(this.tbKey2, new DataObjectPastingEventHandler(this.OnPaste));
			DataObject.AddPastingHandler(this.tbKey3, new DataObjectPastingEventHandler(this.OnPaste));
			DataObject.AddPastingHandler(this.tbKey4, new DataObjectPastingEventHandler(this.OnPaste));
			this.tbKey1.Focus();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			try
			{
				Process.Start("explorer.exe", e.Uri.ToString());
			}
			catch
			{
			}
		}

		private void OnPaste(object sender, DataObjectPastingEventArgs e)
		{
			if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
			{
				return;
			}
			string text = (e.SourceDataObject.GetData(DataFormats.UnicodeText) as string).Trim();
			string text2 = "^[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}$";
			if (!Regex.IsMatch(text, text2))
			{
				try
				{
					// Recovers a key surrounded by other text by taking a 23-character window that
					// starts five characters before the first hyphen. For example, with the first
					// hyphen at index 7, the text must be at least 25 characters long and the
					// window starts at index 2.
					int num = text.IndexOf("-");
					if (num >= 5 && text.Length >= 17 + num + 1)
					{
						text = text.Substring(num - 5, 23);
						if (!Regex.IsMatch(text, text2))
						{
							return;
						}
					}
				}
				catch
				{
					return;
				}
			}
			this.isPaste = true;
			this.isPaste1 = true;
			string[] array = text.Split(new char[]
			{
				'-'
			});
			if (array.Length == 4)
			{
			    VMUpgradeToProBuy vmUpgradeToProBuy = this.DataContext as VMUpgradeToProBuy;
				if (vmUpgradeToProBuy != null)
				{
					vmUpgradeToProBuy.Key1 = array[0];
					vmUpgradeToProBuy.Key2 = array[1];
					vmUpgradeToProBuy.Key3 = array[2];
					vmUpgradeToProBuy.Key4 = array[3];
					this.tbKey4.Focus();
				}
			}
			// Stops the default paste from inserting the clipboard text into the focused box.
			e.CancelCommand();
			this.isPaste = false;
		}

		private void tbKey_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox textBox = sender as TextBox;
		    TextChange[] array = new TextChange[e.Changes.Count];
			e.Changes.CopyTo(array, 0);
			// Only the first change is examined. If the added text makes the box non-alphanumeric,
			// the added text is removed and the caret is put back. For example, typing '-' into
			// 'AB' gives 'AB-', which returns to 'AB' with the caret at 2.
			int offset = array[0].Offset;
			if (array[0].AddedLength > 0)
			{
				string pattern = "^[A-Za-z0-9]*$";
				if (!Regex.IsMatch(textBox.Text, pattern))
				{
					textBox.Text = textBox.Text.Remove(offset, array[0].AddedLength);
					textBox.Select(offset, 0);
					return;
				}
				// A box that reaches MaxLength passes focus to the next box, and the last box
				// passes it to the confirm button.
				if (e.Changes.Count == 1 && textBox.MaxLength == textBox.Text.Length)
				{
					string name = textBox.Name;
					if (name.Equals("tbKey1"))
					{
						if (this.isPaste)
						{
							return;
						}
						if (this.isPaste1)
						{
							this.isPaste1 = false;
							return;
						}
						this.tbKey2.Focus();
						return;
					}
					else if (name.Equals("tbKey2"))
					{
						if (this.isPaste)
						{
							return;
						}
						this.tbKey3.Focus();
						return;
					}
					else if (name.Equals("tbKey3"))
					{
						if (this.isPaste)
						{
							return;
						}
						this.tbKey4.Focus();
						return;
					}
					else if (name.Equals("tbKey4"))
					{
						if (this.isPaste)
						{
							textBox.SelectionStart = textBox.Text.Length;
							return;
						}
						this.btnConfirm.Focus();
						return;
					}
				}
			}
		}

		private void tbKey_TextInput(object sender, TextCompositionEventArgs e)
		{
			Regex regex = new Regex("[A-Za-z0-9]*");
			e.Handled = regex.IsMatch(e.Text);
		}

		private void tbKey_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			// Backspace in an empty box is consumed; for every box after the first, focus moves to
			// the previous box with the caret at its end.
			if (textBox.Text.Length == 0 && e.Key == Key.Back)
			{
				string name = textBox.Name;
				if (!name.Equals("tbKey1"))
				{
					if (name.Equals("tbKey2"))
					{
						this.tbKey1.Focus();
						this.tbKey1.SelectionStart = this.tbKey1.Text.Length;
					}
					else if (name.Equals("tbKey3"))
					{
						this.tbKey2.Focus();
						this.tbKey2.SelectionStart = this.tbKey2.Text.Length;
					}
					else if (name.Equals("tbKey4"))
					{
						this.tbKey3.Focus();
						this.tbKey3.SelectionStart = this.tbKey3.Text.Length;
					}
				}
				e.Handled = true;
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start("explorer.exe", "http://www.store.example/cortex/gamecaster/buy");
			}
			catch
			{
			}
		}

		private void RadioButton_MouseEnter(object sender, MouseEventArgs e)
		{
			RadioButton radioButton = sender as RadioButton;
			if (radioButton != null)
			{
				radioButton.IsChecked = new bool?(true);
			}
		}

		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
			RadioButton radioButton = sender as RadioButton;
			if (radioButton != null && radioButton.IsChecked.GetValueOrDefault() == true && radioButton.Tag != null)
			{
				string arg = radioButton.Tag.ToString();
				// The image resource key is built from the Tag, so Tag 2 looks up
				// GameCast_GamecasterBuyProFeature2.
				string text = string.Format("GameCast_GamecasterBuyProFeature{0}", arg);
				System.Windows.Media.Imaging.BitmapImage source;
				if ((source = (this.FindResource(text) as System.Windows.Media.Imaging.BitmapImage)) != null)
				{
					this.imgProFeature.Source = source;
				}
			}
		}
	}
}
