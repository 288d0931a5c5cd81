/*
 * Split power button: clicking the left part runs the stored default action, and clicking the
 * right part opens a popup menu. Each action handler first raises ShutDownBtnClickEvent and then
 * calls the matching PowerBtnClass method. The default action is kept in application settings as a
 * resource-key string, and the same key is used to look up the left part's localized label.
 * SetLBtnFunc stores a new key and raises the static BtnTextChangedEvent, so each button
 * subscribed while loaded refreshes its label. The mouse handlers swap the normal, hover and
 * pressed images on both halves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Internationalization;
using Start8CtrlApi;
using Internationalization.Translator;

namespace StartWin8UserCtrl
{
    /// <summary>
    /// Power actions the button can run. The settings store the chosen action as a resource-key
    /// string, not as these numbers.
    /// </summary>
    public enum em_btn_func
    {
        Btn_Func_SwitchUser = 0,
        Btn_Func_ShutDown = 1,
        Btn_Func_Reboot = 2,
        Btn_Func_Logout = 3,
        Btn_Func_Shuimian = 4,
        Btn_Func_Xiumian = 5,
    }
    /// <summary>
    /// ShutDownBtn.xaml 的交互逻辑
    /// </summary>
    public partial class ShutDownBtn : UserControl
    {
        /// <summary>
        /// Raised with the chosen action before it is handed to PowerBtnClass, whether the action
        /// came from the menu or from the left part.
        /// </summary>
        public delegate void ShutDownBtnClickDelegate(em_btn_func btnFunc);
        public event ShutDownBtnClickDelegate ShutDownBtnClickEvent;

        public delegate void BtnTextChangedEventHandler();
        /// <summary>
        /// Static, so one SetLBtnFunc call reaches every subscribed instance, and each handler
        /// reloads its own label.
        /// </summary>
        public static event BtnTextChangedEventHandler BtnTextChangedEvent;

        // Using a DependencyProperty as the backing store for LBtnText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LBtnTextDependency =
            DependencyProperty.Register("LBtnText", typeof(string), typeof(ShutDownBtn), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Images for the left part in its three states, read once in the constructor and swapped
        /// in by the mouse handlers.
        /// </summary>
        BitmapImage lbtn_normal = null;
        BitmapImage lbtn_hover = null;
        BitmapImage lbtn_press = null;

        /// <summary>
        /// The same three states for the right part, which opens the menu.
        /// </summary>
        BitmapImage rbtn_normal = null;
        BitmapImage rbtn_hover = null;
        BitmapImage rbtn_press = null;

        public ShutDownBtn()
        {
            InitializeComponent();
            // FindResource throws when a key is missing, so all six images must be defined; a
            // resource of another type gives null.
            lbtn_normal = FindResource("sd_lbtn_normal") as BitmapImage;
            lbtn_hover = FindResource("sd_lbtn_hover") as BitmapImage;
            lbtn_press = FindResource("sd_lbtn_press") as BitmapImage;

            rbtn_normal = FindResource("sd_rbtn_normal") as BitmapImage;
            rbtn_hover = FindResource("sd_rbtn_hover") as BitmapImage;
            rbtn_press = FindResource("sd_rbtn_press") as BitmapImage;

            Loaded += new RoutedEventHandler(ShutDownBtn_Loaded);
            Unloaded += new RoutedEventHandler(ShutDownBtn_Unloaded);
            // Gives the label its text at construction, before the static events are subscribed in
            // Loaded.
            setLbtnText();
        }

        /// <summary>
        /// The static events are subscribed only while the button is loaded, so a removed button
        /// can be collected. Both reload the label from resources, so it follows language switches
        /// and default-action changes; a reload reads changes made while it was unloaded.
        /// </summary>
        private void ShutDownBtn_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can come again without Unloaded; removing first keeps one subscription each.
            ShutDownBtn_Unloaded(sender, e);
            TranslatI18N._languageChanged += new I18N.LanguageChangedHandler(onLanuageChanged);
            BtnTextChangedEvent += new BtnTextChangedEventHandler(onBtnTextChanged);
            setLbtnText();
        }

        private void ShutDownBtn_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method, so this detaches exactly this instance's handlers.
            TranslatI18N._languageChanged -= new I18N.LanguageChangedHandler(onLanuageChanged);
            BtnTextChangedEvent -= new BtnTextChangedEventHandler(onBtnTextChanged);
        }

        /// <summary>
        /// Label of the left part, empty by default. setLbtnText fills it with the localized string
        /// for the stored default action.
        /// </summary>
        public string LBtnText
        {
            get { return GetValue(LBtnTextDependency) as string; }
            set { SetValue(LBtnTextDependency, value); }
        }

        /// <summary>
        /// Maps the stored key to an action, and a null or unrecognised key falls through to the
        /// shut-down default. For example, "StartWin8UserCtrl_Str_Menu_Reboot" gives
        /// Btn_Func_Reboot.
        /// </summary>
        public static em_btn_func GetLBtnFunc()
        {
            string func_key = Properties.Settings.Default["LBtn_Function_Key_Str"] as string;

            em_btn_func lBtnFunc = em_btn_func.Btn_Func_ShutDown;
            switch (func_key)
            {
                case "StartWin8UserCtrl_Str_Menu_SwitchUser":
                    lBtnFunc = em_btn_func.Btn_Func_SwitchUser;
                    break;
                case "StartWin8UserCtrl_Str_Menu_ShutDown":
                    lBtnFunc = em_btn_func.Btn_Func_ShutDown;
                    break;
                case "StartWin8UserCtrl_Str_Menu_Reboot":
                    lBtnFunc = em_btn_func.Btn_Func_Reboot;
                    break;
                case "StartWin8UserCtrl_Str_Menu_Logout":
                    lBtnFunc = em_btn_func.Btn_Func_Logout;
                    break;
                case "StartWin8UserCtrl_Str_Menu_Shuimian":
                    lBtnFunc = em_btn_func.Btn_Func_Shuimian;
                    break;
                case "StartWin8UserCtrl_Str_Menu_Xiumian":
                    lBtnFunc = em_btn_func.Btn_Func_Xiumian;
                    break;
                default:
                    break;
            }
            return lBtnFunc;
        }

        /// <summary>
        /// Inverse of GetLBtnFunc: a value outside the six named members keeps the shut-down key.
        /// The key is saved at once, then BtnTextChangedEvent tells subscribed buttons to reload
        /// their labels; the null check covers the case of no subscribers.
        /// </summary>
        public static void SetLBtnFunc(em_btn_func func)
        {
            string lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_ShutDown";
            switch (func)
            {
                case em_btn_func.Btn_Func_SwitchUser:
                    lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_SwitchUser";
                    break;
                case em_btn_func.Btn_Func_ShutDown:
                    lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_ShutDown";
                    break;
                case em_btn_func.Btn_Func_Reboot:
                    lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_Reboot";
                    break;
                case em_btn_func.Btn_Func_Logout:
                    lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_Logout";
                    break;
                case em_btn_func.Btn_Func_Shuimian:
                    lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_Shuimian";
                    break;
                case em_btn_func.Btn_Func_Xiumian:
                    lBtnFunc_Key = "StartWin8UserCtrl_Str_Menu_Xiumian";
                    break;
                default:
                    break;
            }
            Properties.Settings.Default.LBtn_Function_Key_Str = lBtnFunc_Key;
            Properties.Settings.Default.Save();
            if (BtnTextChangedEvent != null)
            {
                BtnTextChangedEvent();
            }
        }

        /// <summary>
        /// Opens the menu anchored to gridItem. Top placement puts the popup's bottom edge on the
        /// grid's top edge, and the offsets then move it down by the grid's height and right by its
        /// width. For a 200×40 grid it moves 40 down and 200 right, so its bottom lines up with the
        /// grid's bottom and it starts at the grid's right edge. Opacity goes back to 1 because a
        /// right-click sets it to 0.
        /// </summary>
        private void PopupMyMenu()
        {
            PopupMenu.Opacity = 1.0;
            PopupMenu.IsOpen = true;
            PopupMenu.PlacementTarget = gridItem;
            PopupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            PopupMenu.VerticalOffset = gridItem.ActualHeight;
            PopupMenu.HorizontalOffset = gridItem.ActualWidth;
        }

        private void menuBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Makes the menu transparent without closing it; the next PopupMyMenu call restores
            // full opacity.
            PopupMenu.Opacity = 0.0;
        }

        /// <summary>
        /// Each menu handler raises ShutDownBtnClickEvent and then runs the action on a new
        /// PowerBtnClass. If a listener throws, the action is skipped, and any exception is caught
        /// and dropped. LBtn_MouseUp calls these handlers with null arguments, which none of them
        /// read.
        /// </summary>
        private void Menu_SwitchUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ShutDownBtnClickEvent != null)
                {
                    ShutDownBtnClickEvent(em_btn_func.Btn_Func_SwitchUser);
                }
                PowerBtnClass tempPowerClass = new PowerBtnClass();
                tempPowerClass.SwitchWindowUser();
            }
            catch (Exception ex)
            { 
            }
        }

        private void Menu_Logout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ShutDownBtnClickEvent != null)
                {
                    ShutDownBtnClickEvent(em_btn_func.Btn_Func_Logout);
                }
                PowerBtnClass tempPowerClass = new PowerBtnClass();
                tempPowerClass.LogOutWindow();
            }
            catch (Exception ex)
            { 
            }
        }

        /// <summary>
        /// Also what the left part runs when the stored key is the shut-down key, which is the
        /// value written after a failed settings read.
        /// </summary>
        private void Menu_ShutDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ShutDownBtnClickEvent != null)
                {
                    ShutDownBtnClickEvent(em_btn_func.Btn_Func_ShutDown);
                }
                PowerBtnClass tempPowerClass = new PowerBtnClass();
                tempPowerClass.ShutDownWindow();
            }
            catch (Exception ex)
            { 
            }   
        }

        private void Menu_Reboot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ShutDownBtnClickEvent != null)
                {
                    ShutDownBtnClickEvent(em_btn_func.Btn_Func_Reboot);
                }
                PowerBtnClass tempPowerClass = new PowerBtnClass();
                tempPowerClass.RebootWindow();
            }
            catch (Exception ex)
            { 
            }
        }

        private void Menu_Shuimian_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ShutDownBtnClickEvent != null)
                {
                    ShutDownBtnClickEvent(em_btn_func.Btn_Func_Shuimian);
                }
                PowerBtnClass tempPowerClass = new PowerBtnClass();
                tempPowerClass.SleepWindow_shuimian();
            }
            catch (Exception ex)
            { 
            }
        }

        private void Menu_Xiumian_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ShutDownBtnClickEvent != null)
                {
                    ShutDownBtnClickEvent(em_btn_func.Btn_Func_Xiumian);
                }
                PowerBtnClass tempPowerClass = new PowerBtnClass();
                tempPowerClass.SleepWindow_xiumian();
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Both halves switch to their hover images together.
        /// </summary>
        private void gridItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            left_image.Source = lbtn_hover;
            right_image.Source = rbtn_hover;
        }

        private void gridItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            left_image.Source = lbtn_normal;
            right_image.Source = rbtn_normal;
        }

        /// <summary>
        /// Only the half directly under the cursor shows as pressed. Anything other than
        /// right_image, such as left_text, counts as the left half.
        /// </summary>
        private void gridItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIElement uiElement = Mouse.DirectlyOver as UIElement;
            if (uiElement == right_image)
            {
                right_image.Source = rbtn_press;
            }
            else
            {
                left_image.Source = lbtn_press;
            }
        }

        /// <summary>
        /// A release over right_image opens the menu, and while the menu is open the right half
        /// keeps its pressed image. The left half returns to hover in every case.
        /// </summary>
        private void gridItem_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIElement uiElement = Mouse.DirectlyOver as UIElement;
            if (uiElement == right_image)
            {
                PopupMyMenu();   
            }
            
            if (PopupMenu.IsOpen)
            {
                right_image.Source = rbtn_press;
            }
            left_image.Source = lbtn_hover;
        }

        /// <summary>
        /// When the menu closes, both halves go to hover if the cursor is over either image or the
        /// label, and back to normal otherwise.
        /// </summary>
        private void PopupMenu_Closed(object sender, RoutedEventArgs e)
        {
            UIElement uiElement = Mouse.DirectlyOver as UIElement;
            if (uiElement == left_image || uiElement == right_image || uiElement == left_text)
            {
                right_image.Source = rbtn_hover;
                left_image.Source = lbtn_hover;
            }
            else
            {   
                right_image.Source = rbtn_normal;
                left_image.Source = lbtn_normal;
            }
        }

        /// <summary>
        /// Runs the stored default action, but only on a left-button release. A key that matches
        /// none of the six cases runs nothing.
        /// </summary>
        private void LBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            string func_key = Properties.Settings.Default["LBtn_Function_Key_Str"] as string;
            switch (func_key)
            {
                case "StartWin8UserCtrl_Str_Menu_SwitchUser":
                    Menu_SwitchUser_Click(null, null);
                    break;
                case "StartWin8UserCtrl_Str_Menu_ShutDown":
                    Menu_ShutDown_Click(null, null);
                    break;
                case "StartWin8UserCtrl_Str_Menu_Reboot":
                    Menu_Reboot_Click(null, null);
                    break;
                case "StartWin8UserCtrl_Str_Menu_Logout":
                    Menu_Logout_Click(null, null);
                    break;
                case "StartWin8UserCtrl_Str_Menu_Shuimian":
                    Menu_Shuimian_Click(null, null);
                    break;
                case "StartWin8UserCtrl_Str_Menu_Xiumian":
                    Menu_Xiumian_Click(null, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the stored key and shows the string resource with that same key as the label, so
        /// every key needs a matching resource. If reading the setting throws, the shut-down key is
        /// used and also saved as the setting.
        /// </summary>
        private void setLbtnText()
        {
            string LBtn_Str_Key = "StartWin8UserCtrl_Str_Menu_ShutDown";
            try
            {
                LBtn_Str_Key = Properties.Settings.Default["LBtn_Function_Key_Str"] as string;
            }
            catch (Exception e)
            {
                Properties.Settings.Default.LBtn_Function_Key_Str = "StartWin8UserCtrl_Str_Menu_ShutDown";
                Properties.Settings.Default.Save();
            }
            // FindResource throws when no resource has this key.
            LBtnText = FindResource(LBtn_Str_Key) as string;
        }
        /// <summary>
        /// Runs on a language switch: the label is reread and the popup's layout is refreshed. The
        /// string argument is not used.
        /// </summary>
        void onLanuageChanged(string str)
        {
            setLbtnText();
            PopupMenu.UpdateLayout();
        }

        /// <summary>
        /// Runs after a SetLBtnFunc call on any instance changes the stored key.
        /// </summary>
        void onBtnTextChanged()
        {
            setLbtnText();
        }
    }
}
