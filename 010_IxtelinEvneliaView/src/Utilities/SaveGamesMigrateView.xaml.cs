/*
 * Drives a multi-step save-game migration screen by switching which panels are visible. On load it
 * starts source-cloud initialization, subscribes to view model changes, fills the target cloud
 * list during the Login step and shows the current step's layout. Each later MigrateStep change
 * routes through GoVisualState, whose helpers hide every shared element first and then reveal that
 * step's elements. The required-space text turns red when space is short, and its earlier brush is
 * kept in a field for restoring.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ixtelin.Evnelia.ViewModel.Utilities;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.Evnelia.Toolkit;
using System.Windows.Media;

namespace Ixtelin.Evnelia.View.Utilities
{
	/// <summary>
	/// SaveGamesMigrateView.xaml 的交互逻辑
	/// </summary>
	public partial class SaveGamesMigrateView
	{
		/// <summary>
		/// Brush that GoToProceeding puts back on the required-space text; starts light grey and is
		/// replaced by the text's non-red brush each time insufficient space is shown.
		/// </summary>
		Brush _normalForeground = new SolidColorBrush(Color.FromRgb(197, 197, 197));

		public SaveGamesMigrateView()
		{
			InitializeComponent();
			Loaded += Window_Loaded;
		}

		/// <summary>
		/// Starts source cloud initialization without awaiting it; a missing or differently typed
		/// DataContext makes the handler do nothing.
		/// </summary>
		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			VMSaveGamesMigrate vm = DataContext as VMSaveGamesMigrate;

			if (vm == null)
			{
				return;
			}

			vm.InitSourceCloudAsync();
		}

		/// <summary>
		/// Maps a step to its panel layout; Login and any step not listed fall through to the cloud
		/// selection layout.
		/// </summary>
		void GoVisualState(SaveGamesMigrateStep step)
		{
			switch (step)
			{
				case SaveGamesMigrateStep.SpaceEnough:
					GoToProceeding();
					break;
				case SaveGamesMigrateStep.SpaceNotEnough:
					GoToInsufficientSpace();
					break;
				case SaveGamesMigrateStep.Migrate:
					GoToMigrating();
					break;
				case SaveGamesMigrateStep.Finish:
					GoToMigratingCompleted();
					break;
				case SaveGamesMigrateStep.GetTargetAcountInfoFailed:
					GotoGetAccountInfoFaildPart();
					break;
				default:
					GoToCloudSelection();
					break;
			}
		}

		/// <summary>
		/// Order matters: GoToCloudSelection shows the login button and hides retry, so the swap
		/// must come after it.
		/// </summary>
		private void GotoGetAccountInfoFaildPart()
		{
			GoToCloudSelection();
			btnLogin.Visibility = Visibility.Hidden;
			btnRetry.Visibility = Visibility.Visible;

		}

		/// <summary>
		/// The two buttons are set here because HiddenAllVisual never touches them, so their state
		/// carries into other layouts.
		/// </summary>
		void GoToCloudSelection()
		{
			btnLogin.Visibility = Visibility.Visible;
			btnRetry.Visibility = Visibility.Hidden;
			HiddenAllVisual();
			CloudSelectionTitle.Visibility = Visibility.Visible;
			NormalSplitLine.Visibility = Visibility.Visible;
			CloudSelectionPanel.Visibility = Visibility.Visible;
			CloudLoginPanel.Visibility = Visibility.Visible;
		}

		

		/// <summary>
		/// Reapplies the saved normal brush, undoing the red set by GoToInsufficientSpace.
		/// </summary>
		void GoToProceeding()
		{
			HiddenAllVisual();

			MigrateTitle.Visibility = Visibility.Visible;
			NormalSplitLine.Visibility = Visibility.Visible;
			TargetCloudPanel.Visibility = Visibility.Visible;
			TargetCloudRequiredSpaceTextBlock.Foreground = _normalForeground;
			TargetCloudRequiredSpaceTextBlock.Visibility = Visibility.Visible;
			ProceedPanel.Visibility = Visibility.Visible;
		}

		void GoToInsufficientSpace()
		{
			HiddenAllVisual();

			MigrateTitle.Visibility = Visibility.Visible;
			ErrorSplitLine.Visibility = Visibility.Visible;
			TargetCloudPanel.Visibility = Visibility.Visible;
			// Saves the brush only when it is not already red, so entering this state twice keeps
			// the original: grey is saved first, red is skipped the second time, and
			// GoToProceeding still restores grey.
			SolidColorBrush currentForeground = TargetCloudRequiredSpaceTextBlock.Foreground as SolidColorBrush;
			if (currentForeground == null || currentForeground.Color != Color.FromRgb(255, 0, 0))
			{
				_normalForeground = TargetCloudRequiredSpaceTextBlock.Foreground;
			}
			TargetCloudRequiredSpaceTextBlock.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
			TargetCloudRequiredSpaceTextBlock.Visibility = Visibility.Visible;
			InsufficientPanel.Visibility = Visibility.Visible;
		}

		void GoToMigrating()
		{
			HiddenAllVisual();
			MigrateTitle.Visibility = Visibility.Visible;
			NormalSplitLine.Visibility = Visibility.Visible;
			TargetCloudPanel.Visibility = Visibility.Visible;
			TargetCloudSaveGamesCountTextBlock.Visibility = Visibility.Visible;
			MigratingPanel.Visibility = Visibility.Visible;
		}

		void GoToMigratingCompleted()
		{
			HiddenAllVisual();
			MigrateTitle.Visibility = Visibility.Visible;
			NormalSplitLine.Visibility = Visibility.Visible;
			TargetCloudPanel.Visibility = Visibility.Visible;
			TargetCloudSaveGamesCountTextBlock.Visibility = Visibility.Visible;
			MigratingCompletedPanel.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Uses Hidden rather than Collapsed, so hidden elements keep their layout space and panels
		/// stay in place between steps.
		/// </summary>
		void HiddenAllVisual()
		{
			MigrateTitle.Visibility = Visibility.Hidden;
			CloudSelectionTitle.Visibility = Visibility.Hidden;

			NormalSplitLine.Visibility = Visibility.Hidden;
			ErrorSplitLine.Visibility = Visibility.Hidden;

			CloudSelectionPanel.Visibility = Visibility.Hidden;

			TargetCloudPanel.Visibility = Visibility.Hidden;
			TargetCloudRequiredSpaceTextBlock.Visibility = Visibility.Hidden;
			TargetCloudSaveGamesCountTextBlock.Visibility = Visibility.Hidden;
			CloudLoginPanel.Visibility = Visibility.Hidden;

			ProceedPanel.Visibility = Visibility.Hidden;
			InsufficientPanel.Visibility = Visibility.Hidden;
			MigratingPanel.Visibility = Visibility.Hidden;
			MigratingCompletedPanel.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Swaps the open-page button for the recalculate button;
		/// RecaculateTargetCloudSpaceButtonClick swaps them back.
		/// </summary>
		void OpenTargetCloudPageButtonClick(object sender, RoutedEventArgs e)
		{
			OpenTargetCloudPageButton.Visibility = Visibility.Hidden;
			RecaculateTargetCloudSpaceButton.Visibility = Visibility.Visible;
		}

		void RecaculateTargetCloudSpaceButtonClick(object sender, RoutedEventArgs e)
		{
			RecaculateTargetCloudSpaceButton.Visibility = Visibility.Hidden;
			OpenTargetCloudPageButton.Visibility = Visibility.Visible;
		}

		void UserControlLoaded(object sender, RoutedEventArgs e)
		{
			VMSaveGamesMigrate vm = DataContext as VMSaveGamesMigrate;

			if (vm == null)
			{
				return;
			}

			// Detached again in UserControlUnloaded so the view model keeps no handler on this
			// control after it unloads.
			vm.PropertyChanged += vm_PropertyChanged;

			// The target list is built only while the user still has to choose a cloud, using the
			// source cloud read at this moment.
			if (vm.MigrateStep == SaveGamesMigrateStep.Login)
			{
				SetTargetCloudSelections(vm.SourceCloudKind);
			}

			GoVisualState(vm.MigrateStep);
		}

		void UserControlUnloaded(object sender, RoutedEventArgs e)
		{
			VMSaveGamesMigrate vm = DataContext as VMSaveGamesMigrate;

			if (vm == null)
			{
				return;
			}

			vm.PropertyChanged -= vm_PropertyChanged;
		}

		void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			VMSaveGamesMigrate vm = sender as VMSaveGamesMigrate;

			if (vm == null)
			{
				return;
			}

			if (e.PropertyName == "MigrateStep")
			{
				GoVisualState(vm.MigrateStep);
			}
		}


		/// <summary>
		/// For a given source kind the list holds every other kind except NotInit; Where is
		/// deferred, so the filter runs when the list box enumerates it.
		/// </summary>
		void SetTargetCloudSelections(GameSaveCloudKind sourceCloud)
		{
			IEnumerable<GameSaveCloudKind> cloudKinds = Enum.GetValues(typeof(GameSaveCloudKind))
				.Cast<GameSaveCloudKind>();

			//不能选同样的云，也不能选“无”
			CloudSelectionListBox.ItemsSource = cloudKinds
				.Where(p => p != sourceCloud && p != GameSaveCloudKind.NotInit);
		}
	}
}
