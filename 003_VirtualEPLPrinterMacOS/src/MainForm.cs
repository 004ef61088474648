/*
 * Hidden tray form whose context menu is the app's whole user interface. The constructor builds
 * the menu once and wires each item to a handler. Most handlers load the saved settings and check
 * that the port is positive. They then open a target built from a shared prefix, the port and a
 * page-specific suffix; any failure, including a missing port, is shown in an error message box.
 * User attempts to close the form only hide it, and the process ends only through the Exit item.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Serilog;

/// <summary>
/// Represents the hidden form that owns the notification area (system tray) icon.
/// </summary>
/// <remarks>The form is not visible on the taskbar. All user interactions are managed through the
/// notification icon and its context menu.</remarks>
public sealed class MainForm : Form
{
    /// <summary>
    /// Owns the NotifyIcon created in InitializeComponent, so Dispose releases the tray icon along
    /// with the form.
    /// </summary>
    private IContainer components;
    private NotifyIcon m_notifyIcon;

    public MainForm()
    {
        // Must run first: it creates m_notifyIcon, which the following lines configure and attach
        // the menu to.
        InitializeComponent();
        Visible = false;
        ShowInTaskbar = false;
        WindowState = FormWindowState.Minimized;

        // One string serves as both the tray tooltip and the form title.
        m_notifyIcon.Text = Text = EmbeddedStringResolver.ResolveString(-1157641778);
        m_notifyIcon.Visible = true;
        ContextMenuStrip l_contextMenu;
        l_contextMenu = new();
        // Items appear in the order they are added; the recurring -1157642736 entries have no
        // click handler.
        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157641753), null, ShowPort);

        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642736), null, null);

        // Checked once at construction: the OpenLicensePage item and its following no-handler
        // entry are added only when ReadStoredData returns null, empty or whitespace, and the menu
        // is not rebuilt afterwards.
        UserSettings l_AppInstance = new();
        if (string.IsNullOrWhiteSpace(l_AppInstance.ReadStoredData()))
        {
            l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642728), null, OpenLicensePage);

            l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642736), null, null);
        }

        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642699), null, OpenTestPage);

        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642696), null, (object sender, EventArgs e) =>
        {
            try
            {
                // Settings are reloaded on every click, so the port saved by
                // Program.InitializeServer after startup is used.
                UserSettings l_ApplicationSettings = UserSettings.Load();
                // A port of 0 or less, as saved when the listener could not bind, is turned into
                // an exception so the single catch below reports it.
                if (l_ApplicationSettings.GetTcpPort() > 0)
                {
                    PlatformInfo.OpenTarget($"{EmbeddedStringResolver.ResolveString(-1157641726)}{l_ApplicationSettings.GetTcpPort()}{EmbeddedStringResolver.ResolveString(-1157642437)}");
                }
                else
                    throw new Exception(EmbeddedStringResolver.ResolveString(-1157642630));
            }
            catch (Exception ex)
            {
                MessageBox.Show(EmbeddedStringResolver.ResolveString(-1157642449) + ex.Message, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        });

        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642717), null, OpenHomePage);
        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642736), null, null);
        l_contextMenu.Items.Add(EmbeddedStringResolver.ResolveString(-1157642670), null, ExitApplication);

        m_notifyIcon.ContextMenuStrip = l_contextMenu;

        // Wired after the menu is built; together these handlers keep the form out of sight
        // instead of closing it.
        Resize += new EventHandler(MainForm_Resize);
        FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
    }
    ///<summary>
    /// Show the listening port number.
    /// </summary>
    private void ShowPort(object sender, EventArgs e)
    {
        try
        {
            UserSettings l_ApplicationSettings = UserSettings.Load();
            // Same rule as the other page handlers: a non-positive port goes to the catch as an
            // error instead of being displayed.
            if (l_ApplicationSettings.GetTcpPort() > 0)
            {
                string l_message = $"{EmbeddedStringResolver.ResolveString(-1157642683)}{l_ApplicationSettings.GetTcpPort()}";
                _ = MessageBox.Show(l_message, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                throw new Exception(EmbeddedStringResolver.ResolveString(-1157642630));
        }
        catch (Exception ex)
        {
            MessageBox.Show(EmbeddedStringResolver.ResolveString(-1157642624) + Program.AppName + EmbeddedStringResolver.ResolveString(-1157642567) + ex.Message, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    ///<summary>
    /// When the user chooses Exit from the context menu, ask if they are sure, and terminate the application.
    /// </summary>
    private void ExitApplication(object sender, EventArgs e)
    {
        // Nothing happens on No; the tray icon and the server keep running.
        if (MessageBox.Show(EmbeddedStringResolver.ResolveString(-1157642532), Program.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            Log.Information(EmbeddedStringResolver.ResolveString(-1157642503));
            // Hiding the icon first removes it from the tray at once, rather than leaving it
            // behind after the process ends.
            m_notifyIcon.Visible = false;
            Application.Exit();
            // Ends the whole process, including the listener thread that HttpServer.Start creates
            // as an ordinary foreground thread, which would otherwise keep it alive after
            // Application.Exit.
            Environment.Exit(0);
        }
    }

    ///<summary>
    /// Hide the form when it is minimized.
    /// </summary>
    private void MainForm_Resize(object sender, EventArgs e)
    {
        // Minimizing, including the Minimized state set in the constructor, hides the form instead
        // of leaving it on screen.
        if (WindowState == FormWindowState.Minimized)
            Hide();
    }

    ///<summary>
    /// Do not allow the user to close the form - just hide it, and keep running.
    /// </summary>
    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Only closes started by the user are blocked; other close reasons, such as
        // Application.Exit or a system shutdown, go through.
        if (e.CloseReason != CloseReason.UserClosing)
            return;
        e.Cancel = true;
        Hide();
    }

    ///<summary>
    /// Open the home page of the local server.
    /// </summary>
    private void OpenHomePage(object sender, EventArgs e)
    {
        try
        {
            UserSettings l_ApplicationSettings = UserSettings.Load();
            if (l_ApplicationSettings.GetTcpPort() > 0)
            {
                PlatformInfo.OpenTarget($"{EmbeddedStringResolver.ResolveString(-1157641726)}{l_ApplicationSettings.GetTcpPort()}{EmbeddedStringResolver.ResolveString(-1157641670)}");
            }
            else
                throw new Exception(EmbeddedStringResolver.ResolveString(-1157642630));
        }
        catch (Exception ex)
        {
            MessageBox.Show(EmbeddedStringResolver.ResolveString(-1157642476) + ex.Message, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    ///<summary>
    /// Open the page for this machine.
    /// </summary>
    private void OpenLicensePage(object sender, EventArgs e)
    {
        string l_target;
        try
        {
            // Built with new rather than Load, since only ComputeMachineId is needed here and the
            // stored port plays no part.
            UserSettings l_ApplicationSettings = new();
            // Target is the ConfigCatalog.PrimaryKeyName prefix, a fixed joining string and this
            // machine's id.
            l_target = ConfigCatalog.PrimaryKeyName + EmbeddedStringResolver.ResolveString(-1157641041) + l_ApplicationSettings.ComputeMachineId();
            PlatformInfo.OpenTarget(l_target);
        }
        catch (Exception ex)
        {
            MessageBox.Show(EmbeddedStringResolver.ResolveString(-1157642382) + ex.Message, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    ///<summary>
    /// Open the test page of the local server.
    ///</summary>
    private void OpenTestPage(object sender, EventArgs e)
    {
        try
        {
            UserSettings l_ApplicationSettings = UserSettings.Load();
            if (l_ApplicationSettings.GetTcpPort() > 0)
            {
                PlatformInfo.OpenTarget($"{EmbeddedStringResolver.ResolveString(-1157641726)}{l_ApplicationSettings.GetTcpPort()}{EmbeddedStringResolver.ResolveString(-1157642365)}");
            }
            else
                throw new Exception(EmbeddedStringResolver.ResolveString(-1157642630));
        }
        catch (Exception ex)
        {
            MessageBox.Show(EmbeddedStringResolver.ResolveString(-1157642313) + ex.Message, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // components is null if InitializeComponent never ran, so only a created container is
        // disposed.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Initializes the components of the form, setting up the tray icon.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        System.ComponentModel.ComponentResourceManager l_resources = new(typeof(MainForm));
        m_notifyIcon = new NotifyIcon(components);
        SuspendLayout();

        // Tray icon
        m_notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
        m_notifyIcon.Icon = (Icon)l_resources.GetObject(EmbeddedStringResolver.ResolveString(-1157642292));
        m_notifyIcon.Visible = true;

        // Form
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(284, 211);
        Name = EmbeddedStringResolver.ResolveString(-1157642266);
        Text = EmbeddedStringResolver.ResolveString(-1157643243);
        ResumeLayout(false);
    }
}
