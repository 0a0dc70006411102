/*
 * Gathers WPF helpers used across the application. Localization lookups go through the shared
 * LocalizeDictionary, and a missing text becomes a visible "Key: …" string. The visual-tree
 * searches walk down or up by type and can filter on element name. The RadWindow helpers center
 * dialogs on an owner, usually the application's main window, and attach Window_Loaded so each
 * dialog is maximized when it does not fit its screen's working area and then gets focus. The
 * alert helpers build a RadWindow from a shared application resource and display it through those
 * same dialog helpers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Telerik.Windows.Controls;
using WPFLocalizeExtension.Engine;

namespace ASSIST_Plus.Extensions
{
    public static class ControlExtensions
    {
        #region Localizer Extensions

        /// <summary>
        /// Returns the Value to the specific Key in the required language.
        /// </summary>
        /// <param name="key">Localization key</param>
        /// <param name="dependencyObject">Can be null</param>
        /// <param name="culture">Can be null, for standard culture</param>
        /// <returns></returns>
        public static string GetLocalizedString(this string key, DependencyObject dependencyObject = null, CultureInfo culture = null)
        {
			// GetLocalizedValue returns null when the key is unknown or its resource is not a
			// string, so that case falls through to the "Key: " fallback below.
			string result = key.GetLocalizedValue<string>(dependencyObject, culture);
            // Example: an unknown key "Foo" yields "Key: Foo", which makes a missing resource
            // visible in the UI instead of leaving it blank.
            return result == null ? "Key: " + key : result;
        }

        /// <summary>
        /// Returns the Value to the specific Key in the required language.
        /// </summary>
        /// <typeparam name="T">Object	Type to return</typeparam>
        /// <param name="key">Localization key</param>
        /// <param name="dependencyObject">Can be null</param>
        /// <param name="culture">Can be null, for standard culture</param>
        /// <returns></returns>
		public static T GetLocalizedValue<T>(this string key, DependencyObject dependencyObject = null, System.Globalization.CultureInfo culture = null)
        {
            // A null, empty or whitespace key skips the lookup and reaches the throw at the end of
            // the method.
            if (!string.IsNullOrWhiteSpace(key))
            {
                if (culture == null)
                {
                    // With no culture given, the lookup uses the culture currently set on the
                    // shared LocalizeDictionary instance.
                    culture = LocalizeDictionary.Instance.Culture;
                }

                object result = LocalizeDictionary.Instance.GetLocalizedObject(key, dependencyObject, culture);

				// A resource of some other type yields default(T) rather than an exception, so for
				// reference types callers must expect null.
				if (result != null && result is T)
				{
					return  (T)result;
				}
                return default(T);            
            }
            throw new NotImplementedException("Entwicklerinfo: Es wurde ein ungültiger oder Null-Wert als Loc-Key übergeben.");
        }

        #endregion

        #region GetChildren

        /// <summary>
        /// Returns first instance of the child with the specified type or null, if the Child was not found.
        /// </summary>
        /// <typeparam name="T">Object of the wanted Child</typeparam>
        /// <param name="parent">Parent, where the method should search in.</param>
        /// <returns></returns>
        public static T FindChild<T>(this DependencyObject parent, string childName = null)
           where T : DependencyObject
        {
            // FindChild is a depth-first search of the visual tree, taking children in index
            // order. A null parent returns null.
            if (parent == null) return default(T);

            T foundChild = default(T);

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                T childType = child as T;
                // A child that is not of type T is searched recursively, and the first match found
                // below it ends the whole search.
                if (childType == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) return foundChild;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // With a name filter, a T whose Name differs is still searched, because a
                    // matching descendant can sit below it.
                    var frameworkElement = childType as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        return childType;
                    }
                    foundChild = FindChild<T>(childType, childName);
                    if (foundChild != null)
                    {
                        return foundChild;
                    }
                }
                else
                {
                    // With no name filter, the first T met is returned at once, so a T nested
                    // deeper in an earlier sibling's subtree wins over a direct child that comes
                    // later.
                    return childType;
                }
            }
            // Only reached when nothing matched, so foundChild is still null here.
            return foundChild;
        }
        public static List<T> FindChildren<T>(this DependencyObject parent, string childName = null)
            where T : DependencyObject
        {
            List<T> foundChildren = new List<T>();
            // Finds only the first match, and the loop below then collects only the matching
            // siblings of that match, not every match in the whole tree.
            T child = parent.FindChild<T>(childName);
            if (child != null)
            {
                // The siblings are read from the match's visual parent. When that parent is null,
                // the list holds just the single match.
                DependencyObject childsParent = child.GetVisualParent<DependencyObject>();
                if (childsParent != null)
                {
                    int childrenCount = VisualTreeHelper.GetChildrenCount(childsParent);
                    for (int i = 0; i < childrenCount; i++)
                    {
                        T childType = VisualTreeHelper.GetChild(childsParent, i) as T;
                        // Children that are not of type T become null after the as-cast. The name
                        // check drops them because a null FrameworkElement fails the test, and the
                        // else branch drops them through its null test.
                        if (!string.IsNullOrEmpty(childName))
                        {
                            var frameworkElement = childType as FrameworkElement;
                            if (frameworkElement != null && frameworkElement.Name == childName)
                            {
                                foundChildren.Add(childType);
                            }
                        }
                        else if (childType != null)
                        {
                            foundChildren.Add(childType);
                        }
                    }
                }
                else
                {
                    foundChildren.Add(child);
                }
            }
            else
            {
                return foundChildren;
            }
            return foundChildren;
        }

        public static T FindParent<T>(this DependencyObject child, string parentName = null)
        where T : DependencyObject
        {
            //get parent item
            if (child == null) return default(T);
            // FindParent walks up one visual parent per call. When the root is passed, GetParent
            // returns null and the next call returns null.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                if (!string.IsNullOrEmpty(parentName))
                {
                    var frameworkElement = parent as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == parentName)
                    {
                        return parent;
                    }
                    // A T with the wrong name does not end the search, which goes on above it for
                    // an ancestor of type T with the requested name.
                    return FindParent<T>(parent, parentName);
                }
                else
                {
                    return parent;
                }
            }
            else
            {
                // An ancestor that is not of type T is skipped and the walk goes on from it.
                return FindParent<T>(parentObject, parentName);
            }
        }
        #endregion

        #region Window_Helper
        /// <summary>
        /// Shows the dialog non-modally, centered over the application's main window.
        /// </summary>
        public static void ShowExtended(this Telerik.Windows.Controls.RadWindow dialog)
        {
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dialog.Owner = System.Windows.Application.Current.MainWindow;

            // Window_Loaded runs once the dialog is loaded, to size it to its screen and give it
            // focus.
            dialog.Loaded += Window_Loaded;
            dialog.Show();
        }
        public static void ShowDialogExtended(this Telerik.Windows.Controls.RadWindow dialog, ContentControl ownerWindow = null)
        {
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // A null ownerWindow falls back to the main window, so a dialog always has an owner to
            // center on.
            if (ownerWindow != null)
                dialog.Owner = ownerWindow;
            else
                dialog.Owner = System.Windows.Application.Current.MainWindow;

            dialog.Loaded += Window_Loaded;
            dialog.ShowDialog();
        }
        /// <summary>
        /// Besides the usual setup, sets the DataContext and subscribes dialogClosedHandler to
        /// Closed before the dialog opens modally.
        /// </summary>
        public static void ShowDialogExtended(this Telerik.Windows.Controls.RadWindow dialog, object dataContext, EventHandler<WindowClosedEventArgs> dialogClosedHandler)
        {
            dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.DataContext = dataContext;

            dialog.Loaded += Window_Loaded;

            dialog.Closed += dialogClosedHandler;
            dialog.ShowDialog();
        }
        public static void AlertExtended(string headerKey)
        {
            RadWindow alert = new RadWindow();
            alert.Header = headerKey.GetLocalizedString();
            // The alert body is whatever the application resource "RadAlertContent" holds. If that
            // resource is missing or is not a ContentControl, the content is null.
            alert.Content = System.Windows.Application.Current.Resources["RadAlertContent"] as ContentControl;;
            alert.HideMinimizeButton = true;
            // Only this overload keeps the alert above other windows. The overload with a close
            // handler leaves IsTopmost unset.
            alert.IsTopmost = true;
            alert.ResizeMode = ResizeMode.NoResize;
            alert.ShowDialogExtended();
        }
        public static void AlertExtended(string headerKey, EventHandler<WindowClosedEventArgs> dialogCloseHandler)
        {
            RadWindow alert = new RadWindow();
            alert.Header = headerKey.GetLocalizedString();
            alert.Content = System.Windows.Application.Current.Resources["RadAlertContent"] as ContentControl;
            alert.HideMinimizeButton = true;
            alert.ResizeMode = ResizeMode.NoResize;
            // Passing null selects the dataContext/handler overload, so the alert's DataContext is
            // set to null and dialogCloseHandler runs when it closes.
            alert.ShowDialogExtended(null, dialogCloseHandler);
        }

        public static void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var dialog = sender as RadWindow;
            if (dialog != null)
            {
                // Looks up the Window that hosts the RadWindow. The size and taskbar handling is
                // skipped when there is none, but the dialog is still focused.
                System.Windows.Window parent = dialog.ParentOfType<System.Windows.Window>();
                if (parent != null)
                {
                    parent.ShowInTaskbar = true;
                    // Uses the Windows Forms Screen that holds the host window's handle, so on
                    // several monitors the check is made against the monitor the dialog is on.
                    var screen = parent.GetScreen();
                    var workingRect = screen.WorkingArea;
                    // When either dimension is larger than the working area (the screen minus the
                    // taskbar), the dialog is maximized so it stays fully reachable.
                    if (dialog.Width > workingRect.Width || dialog.Height > workingRect.Height)
                    {
                        dialog.WindowState = System.Windows.WindowState.Maximized;
                    }
                    parent.Activate();
                }
                dialog.Focus();
            }
        }
        /// <summary>
        /// Builds a WindowInteropHelper handle for the window and asks Windows Forms which monitor
        /// holds it.
        /// </summary>
        public static Screen GetScreen(this System.Windows.Window window) =>
            Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);

        #endregion
    }
}
