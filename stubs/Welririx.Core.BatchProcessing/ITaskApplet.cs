// Part of the replacement of the platform, written from its callers.
using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// An applet whose control holds the settings of a batch task.
    /// </summary>
    public interface ITaskApplet
    {
        string TaskConfig { get; set; }
        string TaskConfigPageName { get; }
        Result InitViewEx(object key, string id, string config);
        Result OnValidate();
    }

    /// <summary>
    /// Plain stand-in of the platform's task manager: "?task=moniker" creates the task applet and
    /// hosts its settings control through InitViewEx; its Validate button asks OnValidate.
    /// </summary>
    public class TaskManagerPage : Welririx.UI.Web.Controls.Page
    {
        protected override void OnInit(EventArgs e)
        {
            string task = Request.QueryString["task"];
            if (task != null)
            {
                VisualApplet applet;
                Result result = AppletManager.Create(task, out applet);
                var taskApplet = applet as ITaskApplet;
                if (result.IsSuccess && taskApplet != null && taskApplet.InitViewEx(null, "task", null).IsSuccess)
                {
                    Response.Redirect(ResolveUrl("~/TaskManager.aspx") + "?vid=" + applet.VContext.InstanceId, false);
                    return;
                }
            }
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var taskApplet = Applet as ITaskApplet;
            if (taskApplet != null && Request.Form["__task"] == "validate")
            {
                Result result = taskApplet.OnValidate();
                Applet.OpenMessageBox(result.IsSuccess ? "The task settings are valid." : result.Description);
            }
        }
    }
}
