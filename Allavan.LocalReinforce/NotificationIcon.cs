using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using CaldeDor.Prototype.Utility;
using System.Threading;
using CaldeDor.Prototype.Network;
using System.Collections.Generic;
using CaldeDor.Prototype.Library.MathType;
using CaldeDor.Prototype.Library.Update;
using System.Configuration;
using CaldeDor.Prototype.Control;

namespace Allavan.LocalReinforce {
	/// <summary>
	/// 通知区域图标。
	/// </summary>
	public sealed class NotificationIcon {
		private NotifyIcon notifyIcon;
		// 通知区域菜单。
		private ContextMenu notificationMenu;
		private HttpServer httpServer;
		private AboutForm aboutForm;
		private WordCorrectForm wordCorrectForm;
		private Updater updater;
		
		/// <summary>
		/// 初始化实例。
		/// </summary>
		public NotificationIcon() {
			notifyIcon = new NotifyIcon();
			notificationMenu = new ContextMenu(InitializeMenu());
			
			notifyIcon.Text = "Allavan.LocalReinforce\r\n开十二本地功能增强程序";
			notifyIcon.Icon = (Icon)new ComponentResourceManager(typeof(NotificationIcon)).GetObject("$this.Icon");
			notifyIcon.ContextMenu = notificationMenu;// 菜单

			Init();
		}
		
		private MenuItem[] InitializeMenu() {
			List<MenuItem> list = new List<MenuItem>();
			#region 关于
			MenuItem aboutMenuItem = new MenuItem("关于", MenuAboutClick);
			list.Add(aboutMenuItem);
			#endregion
			list.Add(new MenuItem("-"));
			#region 工具
			MenuItem toolMenuItem = new MenuItem("工具");
			toolMenuItem.MenuItems.AddRange(new MenuItem[]{
			                                	new MenuItem("Word文档修正", MenuWordCorrectClick)
			                                });
			list.Add(toolMenuItem);
			#endregion
			#region 注册表修复
			MenuItem regRestoreMenuItem = new MenuItem("注册表修复", MenuRegRestoreClick);
			list.Add(regRestoreMenuItem);
			#endregion
			#region 清理缓存
			MenuItem cacheEmptyMenuItem = new MenuItem("清理缓存", MenuCacheEmptyClick);
			list.Add(cacheEmptyMenuItem);
			#endregion
			list.Add(new MenuItem("-"));
			#region Office厂商选择
			MenuItem officeMenuItem = new MenuItem("Office厂商选择");
			#region MenuItem
			MenuItem microsoftOffice = new MenuItem("使用微软Office（"+OfficeArtisan.MicrosoftOfficeVersion+"）", MenuMicrosoftOfficeClick);
			MenuItem KingsoftOffice = new MenuItem("使用金山Office（"+OfficeArtisan.KingsoftOfficeVersion+"）", MenuKingsoftOfficeClick);
			microsoftOffice.RadioCheck = true;
			KingsoftOffice.RadioCheck = true;
			microsoftOffice.Name = "MicrosoftOffice";
			KingsoftOffice.Name = "KingsoftOffice";
			microsoftOffice.Enabled = OfficeArtisan.MicrosoftOfficeInstalled;
			KingsoftOffice.Enabled = OfficeArtisan.KingsoftOfficeInstalled;
			#endregion
			#region 默认厂商
			if (OfficeArtisan.MicrosoftOfficeInstalled && OfficeArtisan.KingsoftOfficeInstalled) {
				microsoftOffice.Checked = true;
				KingsoftOffice.Checked = false;
				OfficeArtisan.SelectedOfficeArtisan = SelectedOfficeArtisan.MicrosoftOffice;
			} else if (OfficeArtisan.MicrosoftOfficeInstalled && !OfficeArtisan.KingsoftOfficeInstalled) {
				microsoftOffice.Checked = true;
				KingsoftOffice.Checked = false;
				OfficeArtisan.SelectedOfficeArtisan = SelectedOfficeArtisan.MicrosoftOffice;
			} else if (!OfficeArtisan.MicrosoftOfficeInstalled && OfficeArtisan.KingsoftOfficeInstalled) {
				microsoftOffice.Checked = false;
				KingsoftOffice.Checked = true;
				OfficeArtisan.SelectedOfficeArtisan = SelectedOfficeArtisan.KingsoftOffice;
			} else {
				microsoftOffice.Checked = false;
				KingsoftOffice.Checked = false;
				OfficeArtisan.SelectedOfficeArtisan = SelectedOfficeArtisan.None;
			}
			#endregion
			officeMenuItem.MenuItems.AddRange(new MenuItem[]{
			                                  	microsoftOffice,
			                                  	KingsoftOffice
			                                  });
			list.Add(officeMenuItem);
			#endregion
			list.Add(new MenuItem("-"));
			#region 帮助文件
			MenuItem helpMenuItem = new MenuItem("帮助文件", MenuHelpClick);
			list.Add(helpMenuItem);
			#endregion
			list.Add(new MenuItem("-"));
			#region 退出
			MenuItem exitMenuItem = new MenuItem("退出", MenuExitClick);
			list.Add(exitMenuItem);
			#endregion
			return list.ToArray();
		}
		[STAThread]
		public static void Main(string[] args) {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			
			//启动前置
			Cache.Empty();
			Hosts.UpdateHosts();

			bool createNew;
			using(Mutex mutex = new Mutex(true, Application.ProductName, out createNew)) {
				if (createNew) {
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);

					NotificationIcon notificationIcon = new NotificationIcon();
					MathTypeInstance.StartMathType();
					notificationIcon.notifyIcon.Visible = true;
					
					#region 退出事件
					Application.ApplicationExit += new EventHandler(delegate {
					                                                	MathTypeInstance.StopMathType();
						notificationIcon.notifyIcon.Dispose();
					});
					#endregion
					#region 异常事件(UI线程)
					Application.ThreadException += new ThreadExceptionEventHandler(delegate(object sender, ThreadExceptionEventArgs e) {
						ExceptionLog.Log(e.Exception);
						MessageBox.Show(ForegroundWindow.CurrentWindow, "不可恢复的异常(UI线程)，详细信息请查看日志文件。",
						                "开十二本地功能增强程序(Allavan.LocalReinforce)程序异常", MessageBoxButtons.OK, MessageBoxIcon.Error);

						MathTypeInstance.StopMathType();
					});
					#endregion
					#region 异常事件(非UI线程)
					AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(delegate(object sender, UnhandledExceptionEventArgs e) {
						ExceptionLog.Log(e.ExceptionObject as Exception);
						MessageBox.Show(ForegroundWindow.CurrentWindow, "不可恢复的异常(非UI线程)，详细信息请查看日志文件。",
						                "开十二本地功能增强程序(Allavan.LocalReinforce)程序异常", MessageBoxButtons.OK, MessageBoxIcon.Error);

						MathTypeInstance.StopMathType();
					});
					#endregion
					Application.Run();
				}
			}
		}
		
		private void Init() {
			#region 初始化单例的BalloonTipForm
			BalloonTipForm.InitInstance();
			#endregion
			aboutForm = new AboutForm();
			aboutForm.OnUpdateClick += delegate {
				if (updater == null || !updater.IsWorking) {
					UpdateVersion();
				}
			};
			#region Word文档修正窗口
			wordCorrectForm = new WordCorrectForm();
			#endregion
			#region 初始化Http服务器，并监听版本检查请求
			httpServer = new HttpServer(1177);
			httpServer.OnVersionOld += delegate {
				if (updater == null || !updater.IsWorking) {
					UpdateVersion();
				}
			};
			httpServer.StartServer();
			#endregion
		}
		
		private void MenuWordCorrectClick(object sender, EventArgs e) {
			#region 检查窗体是否被释放
			if(wordCorrectForm.IsDisposed) {
				wordCorrectForm = new WordCorrectForm();
			}
			#endregion
			wordCorrectForm.Show();
		}
		
		private void MenuAboutClick(object sender, EventArgs e) {
			#region 检查窗体是否被释放
			if(aboutForm.IsDisposed) {
				aboutForm = new AboutForm();
				aboutForm.OnUpdateClick += delegate {
					if (updater == null || !updater.IsWorking) {
						UpdateVersion();
					}
				};
			}
			#endregion
			aboutForm.Show();
		}
		
		private void MenuRegRestoreClick(object sender, EventArgs e) {
			if (PseudoProtocol.Fix("Allavan", Application.ExecutablePath)) {
				BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Success, "注册表已修复", 1000);
			} else {
				BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Error, "注册表修复出错", 1000);
			}
		}
		
		private void MenuCacheEmptyClick(object sender, EventArgs e) {
			if (Cache.Empty()) {
				BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Success, "缓存已清理", 1000);
			} else {
				BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Warning, "缓存清理出错，请手动清理", 1000);
			}
		}
		
		private void MenuMicrosoftOfficeClick(object sender, EventArgs e) {
			notificationMenu.GetContextMenu().MenuItems.Find("MicrosoftOffice", true)[0].Checked = true;
			notificationMenu.GetContextMenu().MenuItems.Find("KingsoftOffice", true)[0].Checked = false;
			
			OfficeArtisan.SelectedOfficeArtisan = SelectedOfficeArtisan.MicrosoftOffice;
		}

		private void MenuKingsoftOfficeClick(object sender, EventArgs e) {
			notificationMenu.GetContextMenu().MenuItems.Find("KingsoftOffice", true)[0].Checked = true;
			notificationMenu.GetContextMenu().MenuItems.Find("MicrosoftOffice", true)[0].Checked = false;

			OfficeArtisan.SelectedOfficeArtisan = SelectedOfficeArtisan.KingsoftOffice;
		}
		
		private void MenuHelpClick(object sender, EventArgs e) {
			NativeMethod.ShellExecute(IntPtr.Zero, "open", System.Windows.Forms.Application.StartupPath+"\\Help\\index.html", null, null, 1);
		}
		
		private void MenuExitClick(object sender, EventArgs e) {
			Application.Exit();
		}
		
		private void UpdateVersion() {
			string setupUrl;
			using (Updater u = new Updater()) {
				if (!u.QuerySetupUrl(ConfigurationManager.AppSettings["updateUrl"], out setupUrl)) {
					BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Error, "无法获得更新地址", 1000);
					return;
				}
			}
			updater = new Updater();
			updater.OnDownloadProgress += delegate(object sender, UpdateDownloadProgressEventArgs e) {
				double progress = (double)e.BytesReceived / e.TotalBytesToReceive;
				BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Info, "正在下载更新安装包..."+Math.Round(progress*100, 2)+"%", 1000);
			};
			updater.OnDownloadComplete += delegate(object sender, UpdateDownloadCompleteEventArgs e) {
				if (e.Status == UpdateDownloadStatus.Success) {
					NativeMethod.ShellExecute(IntPtr.Zero, "open", e.SetupPath, null, null, 1);
					Application.Exit();
				} else {
					BalloonTipForm.GetInstance().Show(BalloonTipForm.TipType.Error, "无法下载更新安装包", 1000);
					updater.Dispose();
				}
			};
			updater.Download(setupUrl);
		}
	}
}
