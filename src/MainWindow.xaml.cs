/*
 * Runs a login window that opens an SSH tunnel and routes browsing through it. On load it
 * downloads the server list and a key file through chained async callbacks, with retries. It then
 * saves them to disk, loads the server and region data, and fetches an update XML that can stop
 * startup. A login click validates the input, picks a random server for the chosen region, starts
 * ssh through cmd with output redirected to a log file, and starts a 500 ms timer that polls that
 * log for result tokens. On success UpdateStatus either switches the system proxy or launches the
 * browser process, and every disconnect path goes through CloseConnection and UpdateStatus. The
 * flags _isStart and _isConnected, sessionTimer and _sshProc are shared by the UI thread, the
 * timer thread and background tasks, so UI work is sent through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using SBCommon;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Net;
using System.ComponentModel.Design;
using NiXControls;


namespace sekaibrowser
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 非同期読み込みでつかうペイロード
        /// </summary>
        struct ASyncReadResult
        {
            /// <summary>
            /// Request whose EndGetResponse is called in the response callback; the same payload is
            /// carried through every later read callback.
            /// </summary>
            public WebRequest webreq; //リクエスト
            /// <summary>
            /// Chunk buffer reused by every BeginRead; it is allocated only once the response has
            /// arrived.
            /// </summary>
            public byte[] bufferData; //データ読み込みたいときつかう一時領域
            /// <summary>
            /// Collects each chunk in order until a zero-byte read marks the end of the response.
            /// </summary>
            public System.IO.MemoryStream responseData; //情報を一時的に格納する
            public System.IO.Stream stream; //ストリーム
            /// <summary>
            /// Doubles as the key that tells the downloads apart: callbacks compare it with the
            /// Config paths to choose the retry target and the post-processing.
            /// </summary>
            public string savefilename; //ファイルへの保存
            /// <summary>
            /// Number of the current attempt, incremented before the request is sent, so the first
            /// attempt carries 1.
            /// </summary>
            public int retryCount;
        }

        /// <summary>
        /// When true, Window_Closing skips the confirmation and cleanup, and Window_Closed skips
        /// restoring the proxy and saving; error paths set it just before calling Close.
        /// </summary>
        bool _forceclose = false;
        /// <summary>
        /// Browser process started by StartBrowser; null until the first launch and replaced once
        /// it has exited.
        /// </summary>
        Process _browserProc = null;
        Win32API.COORD _current_crd;

        /// <summary>
        /// Timer ticks spent waiting for a result token after ssh starts; connectSsh resets it to 0
        /// for each attempt.
        /// </summary>
        int _connect_retry_count = 0;
        /// <summary>
        /// Period of sessionTimer in milliseconds; the tick counters turn into time with it, so 30
        /// ticks is about 15 s and 600 ticks about 5 minutes.
        /// </summary>
        internal const int _TimerElapse = 500;

        /// <summary>
        /// CreatePipeで利用する
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SECURITY_ATTRIBUTES
        {
            public uint nLength;                         //構造体のサイズ
            public IntPtr lpSecurityDescriptor;          //セキュリティ記述子
            /// <summary>
            /// Marshals as the 4-byte Win32 BOOL rather than a 1-byte value, so the struct layout
            /// matches the native one.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bInheritHandle;                  //継承フラグ
        }

        /// <summary>
        /// SetLastError is true, so after a false return Marshal.GetLastWin32Error gives the Win32
        /// error code.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CreatePipe(
            ref IntPtr hReadPipe,
            ref IntPtr hWritePipe,
            IntPtr lpPipeAttributes,
            int nSize
        );


        /// <summary>
        /// Ticks counted while connected; once it passes 600, TimerCallback runs CheckPort and
        /// resets it.
        /// </summary>
        int _connect_check_count = 0; /* 接続試行*500msecs */

        /// <summary>
        /// A null value means polling has stopped; TimerCallback checks this under its lock and
        /// returns at once.
        /// </summary>
        System.Threading.Timer sessionTimer;

        /// <summary>
        /// 非同期的にサーバーリスト要求
        /// </summary>
        /// <param name="retry"></param>
        private void ReadServerList(int retry = 0)
        {
            // Any exception while creating or starting the request is swallowed here, with no
            // retry and no fallback call.
            try
            {
                //取得リクエストを作る
                var req = WebRequest.Create(Constants.serverlist_url);
                //リクエストにタイムアウトを設定
                req.Timeout = 30 * 1000; /* 30 sec */

                ASyncReadResult arr = new ASyncReadResult();
                arr.webreq = req;
                arr.savefilename = Config.ServerlistPath;
                arr.retryCount = retry;
                // Counts this attempt, so a call with retry 0 sends attempt 1 and the callbacks
                // stop retrying once the count reaches 3.
                arr.retryCount++;
                //リクエスト非同期取得でサーバーからの応答待ちはじめる
                req.BeginGetResponse(new AsyncCallback(this.ResponseCallback), arr);
            }
            catch { }
        }

        /// <summary>
        /// 非同期的にpubkey要求
        /// </summary>
        /// <param name="retry"></param>
        private void ReadPubKey(int retry = 0)
        {
            //取得リクエストを作る
            var req = WebRequest.Create(Constants.pubkey_url);
            // No timeout is set on this request, so the WebRequest default applies instead of the
            // 30 s used for the server list.
            ASyncReadResult arr = new ASyncReadResult();
            arr.webreq = req;
            arr.savefilename = Config.PubkeyPath;
            arr.retryCount = retry;
            // Same counting as the server list: attempts 1, 2 and 3, then the fallback.
            arr.retryCount++;
            //リクエスト非同期取得でサーバーからの応答待ちはじめる
            req.BeginGetResponse(new AsyncCallback(this.ResponseCallback), arr);
        }

        /// <summary>
        /// 応答があった時に呼ばれるコールバック
        /// </summary>
        /// <param name="ar"></param>
        private void ResponseCallback(IAsyncResult ar)
        {
            // AsyncState holds a boxed copy of the struct; the fields set below reach ReadCallback
            // only because this local copy is passed again as the BeginRead state.
            ASyncReadResult arr = (ASyncReadResult)ar.AsyncState;
            //let's receive data
            try
            {
                //応答を得る
                var res = arr.webreq.EndGetResponse(ar);
                //レスポンスから出力ストリームを得る 
                arr.stream = res.GetResponseStream();
                //変数初期化
                arr.responseData = new System.IO.MemoryStream();
                // Reads in 1024-byte pieces, so a larger response takes several ReadCallback
                // calls, each one chaining the next.
                arr.bufferData = new byte[1024];
                //読み込み完了したらおこしてねと頼んでから制御を返す
                arr.stream.BeginRead(arr.bufferData, 0, arr.bufferData.Length, new AsyncCallback(ReadCallback), arr);
            }
            catch
            {
                // After the third failed attempt either download falls back to the files already
                // on disk: for example retryCount 3 on the key request still calls LoadServerList.
                if (arr.retryCount >= 3)
                {
                    LoadServerList();
                    return;
                }
                if (arr.savefilename == Config.ServerlistPath)
                {
                    // Waits 5 s on the callback thread before asking for the server list again;
                    // the key retry below has no pause.
                    System.Threading.Thread.Sleep(5000);
                    //リトライ
                    ReadServerList(arr.retryCount);
                    
                }
                else
                {
                    //公開鍵の読み込みに失敗
                    //リトライ
                    ReadPubKey(arr.retryCount);
                }
            }
            
        }

        /// <summary>
        /// 読み込みを終える．受信中に切断された時はログを書いてストリームを閉じ，-1 を返す
        /// </summary>
        private static int EndReadOrClose(ASyncReadResult arr, IAsyncResult ar)
        {
            // Returns the byte count, 0 at the end of the stream, or -1 after logging and closing
            // the stream when EndRead throws, so callers can tell a dropped connection from a
            // normal end.
            try
            {
                return arr.stream.EndRead(ar);
            }
            catch (Exception e)
            {
                SBCommon.SystemLog.WriteLine(e);
                arr.stream.Close();
                return -1;
            }
        }

        /// <summary>
        /// レスポンス読み込み完了時に呼び出されるコールバック
        /// </summary>
        /// <param name="ar"></param>
        private void ReadCallback(IAsyncResult ar)
        {
            //非同期ペイロードを引っ張り出す
            ASyncReadResult arr = (ASyncReadResult)ar.AsyncState;
            //データ読み込み
            int readSize = EndReadOrClose(arr, ar);
            // A negative size means the connection dropped mid-transfer; the same attempt limit
            // applies, and the count is not reset, so a partial transfer uses up one of the three
            // attempts.
            if (readSize < 0)
            {
                //受信中に切断された: 応答が無かった時と同じくリトライ
                if (arr.retryCount >= 3)
                {
                    LoadServerList();
                }
                else if (arr.savefilename == Config.ServerlistPath)
                {
                    // No 5 s delay on this path, unlike a failed response.
                    ReadServerList(arr.retryCount);
                }
                else
                {
                    ReadPubKey(arr.retryCount);
                }
                // Stops this chain; any retry has already started its own request and callbacks.
                return;
            }


            //受信したデータを蓄積する
            if (readSize > 0)
            {
                //取得データを書く
                arr.responseData.Write(arr.bufferData, 0, readSize);
                // Prints the running total, not the size of this chunk.
                Console.WriteLine("{0}バイト 読み込み完了", arr.responseData.Length);
                //非同期に再取得
                arr.stream.BeginRead(arr.bufferData, 0, arr.bufferData.Length, new AsyncCallback(ReadCallback), arr);
            }
            else
            {
                //受信したデータを取り出す
                byte[] newdata = arr.responseData.ToArray();

                //リソースを解放
                arr.stream.Close();
                arr.responseData.Close();

                //ファイルに保存する
                string tempname = arr.savefilename + ".tmp";

                // A missing config directory is treated as a broken install: show the repair
                // message, open the help page and close the window without downloading further.
                if (!System.IO.Directory.Exists(Config.AppConfigPath))
                {
                    System.Windows.MessageBox.Show("セカイブラウザに必要なファイルが破損しております。\r\n" + "OKボタンをクリックすると修復方法のサイトが開きます"
                                            , "セカイブラウザ"
                                            , System.Windows.MessageBoxButton.OK);
                    Process.Start(sekaibrowser.Properties.Resources.TroubleShootURL);

                    
                    // This callback runs on a thread-pool thread, so Close is sent to the UI
                    // thread; _forceclose is set first so the closing handlers skip the prompt and
                    // the proxy restore.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _forceclose = true;
                        this.Close();
                    }));

                    // Returns before saving or calling LoadServerList, so the chain stops here.
                    return;
                }
                try
                {
                    //取得したデータを一旦temp書き込み
                    System.IO.FileStream fs = new System.IO.FileStream
                        (tempname,
                        System.IO.FileMode.Create,
                        System.IO.FileAccess.Write);
                    // The data goes to a .tmp file first and is then copied over the target, so
                    // the target keeps its old contents until the copy.
                    fs.Write(newdata, 0, newdata.Length); //ファイルに書く
                    fs.Close();
                    //ファイルを移動
                    if (arr.savefilename == Config.ServerlistPath)
                    {
                        // The flag is set before the copy, so it stays true even if the copy then
                        // throws into the outer catch.
                        UserDataHolder.ServerListDownloaded = true;

                        // Overwrite is true, so an existing server list is replaced.
                        System.IO.File.Copy(tempname, arr.savefilename, true);
                    }
                    if (arr.savefilename == Config.PubkeyPath)
                    {
                        UserDataHolder.PubKeyDownloaded = true;
                        
                        // In this branch the key file is deleted, copied and then given an extra
                        // access rule; each step logs its own exception and the next step still
                        // runs.
                        if (Util.IsPermissionOver())
                        {
                            // 一度削除を行わないと、環境によって権限を正しく設定できない場合があるため
                            try
                            {
                                System.IO.File.Delete(arr.savefilename);
                            }
                            catch (Exception e) { SBCommon.SystemLog.WriteLine(e); }

                            try
                            {
                                // Copies again after the delete; if the delete failed, overwrite
                                // still lets the copy replace the file.
                                System.IO.File.Copy(tempname, arr.savefilename, true);
                            }
                            catch(Exception ex) { SBCommon.SystemLog.WriteLine(ex); }

                            // The access rule is applied only if the copy left a file at the key
                            // path.
                            if (System.IO.File.Exists(Config.PubkeyPath))
                            {
                                // Uses a DirectoryInfo on the file path, so the security
                                // descriptor of that path is read, changed and written back.
                                DirectoryInfo di = new DirectoryInfo(arr.savefilename);
                                DirectorySecurity ds = di.GetAccessControl();

                                // Grants FullControl to the current user's SID, with container and
                                // object inherit flags and NoPropagateInherit.
                                ds.AddAccessRule(
                                   new FileSystemAccessRule(
                                       WindowsIdentity.GetCurrent().User,
                                       FileSystemRights.FullControl,
                                       InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                       PropagationFlags.NoPropagateInherit,
                                       AccessControlType.Allow));

                                //フォルダのDACLを変更
                                di.SetAccessControl(ds);
                            }

                            Util.Change_FilePermission();
                        }
                        else
                        {
                            // In the other branch the temp file is simply copied over the target,
                            // with errors logged.
                            try
                            {
                                System.IO.File.Copy(tempname, arr.savefilename, true);
                            }
                            catch (Exception ex) { SBCommon.SystemLog.WriteLine(ex); }

                        }
                       
                    }
                }
                catch (Exception exc) { SBCommon.SystemLog.WriteLine(exc); }
                //次の動作に回す
                if (arr.savefilename == Config.ServerlistPath)
                {
                    // Only a completed server-list download goes on to load the data; a completed
                    // key download ends here, so LoadServerList runs once per successful list
                    // download plus once for each download whose retries ran out.
                    LoadServerList();
                    // With AUTOSTART 1 the saved credentials are put into the boxes and the login
                    // handler runs on the UI thread as if the button had been clicked.
                    if (UserDataHolder.Data.AUTOSTART == 1)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RADUSERBOX.Text = UserDataHolder.Data.RADUSER;
                            // The saved password is stored encoded by Util.pwdenc and decoded here
                            // before it goes into the box.
                            RADPASSBOX.Password = Util.pwddec(UserDataHolder.Data.RADPASS);
                            LoginButton_Click(this.loginbutton, new RoutedEventArgs());
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Proxy settings captured at startup and before enabling the proxy, so that disconnecting
        /// and closing can put them back.
        /// </summary>
        string _proxyOverride = null;
        string _proxyServer = null;

       
        /// <summary>
        /// 自動実行が必要ないものを全部読み終えたらサーバーリストを読み込む
        /// </summary>
        private void LoadServerList()
        {
            try
            {
                //サーバーリストの読み込み
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Invoke is synchronous, so the loading indicator is hidden before the data
                    // files are parsed.
                    LoadingImage.Visibility = Visibility.Hidden;
                    ServerLoadingMessage.Visibility = Visibility.Hidden;
                }));
                // Errors from either loader go to the catch below, which shows the repair message
                // and closes the window.
                ServerList.LoadData();
                Regions.LoadData();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The input panel is enabled only here; the constructor disables it, so login
                    // is unavailable until the server and region data have loaded.
                    UserInputPanel.IsEnabled = true;
                }));
                // The update check runs on a separate task after the data has loaded.
                Task.Factory.StartNew(new Action(() => { ReadUpdate(); }));
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("セカイブラウザに必要なファイルが破損しております。\r\n" + "OKボタンをクリックすると修復方法のサイトが開きます"
                                                , "セカイブラウザ"
                                                , System.Windows.MessageBoxButton.OK);
                Process.Start(sekaibrowser.Properties.Resources.TroubleShootURL);
                

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _forceclose = true;
                    this.Close();
                }));
            }
        }
        

        /// <summary>
        /// Single attempt at fetching the update XML: its callbacks have no retry path and simply
        /// stop if the response fails.
        /// </summary>
        private void ReadUpdate(int retry = 0)
        {
            try
            {
                //取得リクエストを作る
                var req = WebRequest.Create(Constants.update_url);
                //リクエストにタイムアウトを設定
                req.Timeout = 30 * 1000; /* 30 sec */

                ASyncReadResult arr = new ASyncReadResult();
                arr.webreq = req;
                arr.savefilename = Config.UpdateXmlPath;
                arr.retryCount = retry;
                arr.retryCount++;
                //リクエスト非同期取得でサーバーからの応答待ちはじめる
                req.BeginGetResponse(new AsyncCallback(this.UpdateXmlResponseCallback), arr);
                
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Starts the chunked read of the update response; a failed response is swallowed, so the
        /// app keeps running without an update check.
        /// </summary>
        private void UpdateXmlResponseCallback(IAsyncResult ar)
        {
            ASyncReadResult arr = (ASyncReadResult)ar.AsyncState;
            //let's receive data
            try
            {
                //応答を得る
                var res = arr.webreq.EndGetResponse(ar);
                //レスポンスから出力ストリームを得る 
                arr.stream = res.GetResponseStream();
                //変数初期化
                arr.responseData = new System.IO.MemoryStream();
                arr.bufferData = new byte[1024];
                //読み込み完了したらおこしてねと頼んでから制御を返す
                arr.stream.BeginRead(arr.bufferData, 0, arr.bufferData.Length, new AsyncCallback(ReadUpdateFinished), arr);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Same chunk loop as ReadCallback, but the result is written straight to the target path
        /// with no temp file and then parsed.
        /// </summary>
        private void ReadUpdateFinished(IAsyncResult ar)
        {
            //非同期ペイロードを引っ張り出す
            ASyncReadResult arr = (ASyncReadResult)ar.AsyncState;
            //データ読み込み
            int readSize = EndReadOrClose(arr, ar);
            // A dropped connection ends the update check without retrying or parsing.
            if (readSize < 0)
            {
                //受信中に切断された: 応答が無かった時と同じく更新確認をやめる
                return;
            }


            //受信したデータを蓄積する
            if (readSize > 0)
            {
                //取得データを書く
                arr.responseData.Write(arr.bufferData, 0, readSize);
                Console.WriteLine("{0}バイト 読み込み完了", arr.responseData.Length);
                //非同期に再取得
                arr.stream.BeginRead(arr.bufferData, 0, arr.bufferData.Length, new AsyncCallback(ReadUpdateFinished), arr);
            }
            else
            {
                //受信したデータを取り出す
                byte[] newdata = arr.responseData.ToArray();

                //リソースを解放
                arr.stream.Close();
                arr.responseData.Close();

                // Same broken-install check as the other download path.
                if (!System.IO.Directory.Exists(Config.AppConfigPath))
                {
                    System.Windows.MessageBox.Show("セカイブラウザに必要なファイルが破損しております。\r\n" + "OKボタンをクリックすると修復方法のサイトが開きます"
                                            , "セカイブラウザ"
                                            , System.Windows.MessageBoxButton.OK);
                    Process.Start(sekaibrowser.Properties.Resources.TroubleShootURL);


                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _forceclose = true;
                        this.Close();
                    }));

                    return;
                }

                // Write errors are only logged; LoadUpdateXml below still runs and parses whatever
                // file is already on disk.
                try
                {
                    //ファイルに保存する
                    System.IO.FileStream fs = new System.IO.FileStream(arr.savefilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    fs.Write(newdata, 0, newdata.Length); //ファイルに書く
                    fs.Close();
                }
                catch (Exception e) { SBCommon.SystemLog.WriteLine(e); }
                


                LoadUpdateXml();
            }
        }

        /// <summary>
        /// アップデートファイルの条件を見て、アップデートが必要であればアプリケーションの起動を中止します
        /// </summary>
        private void LoadUpdateXml()
        {
            // Any parse problem, such as a missing file, node or attribute or a malformed version
            // string, goes to the repair-and-close path in the catch.
            try {

            //ロードする
            var doc = new System.Xml.XmlDocument();
            //アップデートファイルの存在確認
            doc.Load(Config.UpdateXmlPath);
            //アップデートファイルに記されたバージョンを見る
            var windowsNode = doc.SelectSingleNode("/Update/Windows");
            // GetNamedItem returns null for a missing attribute, so reading Value then throws and
            // control goes to the catch.
            var latestver = windowsNode.Attributes.GetNamedItem("LatestVersion").Value;
            // Parses dotted text such as 1.4.2 into major, minor and build for comparison.
            var updateVersion = new System.Version(latestver);
            //それと現在のバージョンを比較する=> 不正なアップデートパラメータからの起動を禁止する
            if (App.GetVersion() < updateVersion)
            {
                
                //交換が必要なら、起動を中止するのだ
                if (App.GetVersion().Major < updateVersion.Major || App.GetVersion().Minor < updateVersion.Minor)
                {
                    // A mandatory update is one where major or minor is behind: current 1.2.5
                    // against latest 1.3.0 closes the app, while 1.2.5 against 1.2.7 only differs
                    // in build and shows the banner.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        System.Windows.MessageBox.Show("新しいバージョンのプログラムv"+ updateVersion.ToString(3) +
                            "へのアップデートが必要です。\r\nアップデート後、再度アプリを起動してください。「OK」ボタンを押すと、WebブラウザでダウンロードURLを表示します。"
                            ,"セカイブラウザ");
                        // The download page is opened only when the stored URL is an absolute http
                        // or https address.
                        if (IsWebUrl(UpdateUri.downloadurl))
                        {
                            System.Diagnostics.Process.Start(UpdateUri.downloadurl);
                        }
                        // Set before Close so the closing handlers skip the confirmation and the
                        // proxy restore.
                        this._forceclose = true;
                        this.Close();
                    }));

                } 
                else //アップデートを促して、起動を維持する
                {
                   
                    // Optional update: the banner row is shown and the app keeps running.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // ToString(3) prints major.minor.build, for example v1.2.7.
                        updateLinkText.Text = "v" + updateVersion.ToString(3) + "にアップデートしてください";
                        // Grows the window by the same 30 units that Window_Loaded removed when it
                        // collapsed this row.
                        this.Height = this.Height + 30;
                        MainGrid.RowDefinitions[2].Height = new GridLength(30);
                    }));

                }            
            }
            //ダウンロードURLを保持しておく
            UpdateUri.downloadurl = windowsNode.SelectSingleNode("./Download").Attributes.GetNamedItem("url").Value;

            }
            catch (Exception) {
                System.Windows.MessageBox.Show("セカイブラウザに必要なファイルが破損しております。\r\n" + "OKボタンをクリックすると修復方法のサイトが開きます"
                                                , "セカイブラウザ"
                                                , System.Windows.MessageBoxButton.OK);
                Process.Start(sekaibrowser.Properties.Resources.TroubleShootURL);


                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _forceclose = true;
                    this.Close();
                }));




            }
        }

        

        /// <summary>
        /// セカイブラウザ起動用の関数
        /// </summary>
        public void StartBrowser(bool UserClicked = false)
        {
            //セカイブラウザ起動前にProxyAuth.txtに認証用ユーザー情報を書き込む
            string user = "";
            string pass = "";
            // Invoke lets this run from any thread; while a box shows placeholder text, an empty
            // string is used instead.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.isPlaceHolder)
                    user = "";
                else
                    user = RADUSERBOX.Text;

                if (this.isPlaceHolderPasswd)
                    pass = "";
                else
                    pass = RADPASSBOX.Password;
            }));
            // The credentials are written before the browser starts, so they are in place when it
            // first uses the proxy.
            Util.UpdateProxyAuth(user, pass);


            // The browser is launched with the same RHOST and LPORT values that connectSsh passes
            // to ssh -L, so its proxy points at the tunnel settings.
            if (_browserProc == null)
            {
                this._browserProc = new Process();
                this._browserProc.StartInfo.FileName = Config.BrowserPath;
                this._browserProc.StartInfo.Arguments = "--proxy-server=" + Constants.RHOST + ":" + Constants.LPORT;
                this._browserProc.StartInfo.Arguments += " --user-data-dir=\"" + Config.UserDataPath + "\"";
                this._browserProc.StartInfo.Arguments += " --load-extension=\"" + Config.ExtentionPath + "\"";
                this._browserProc.StartInfo.Arguments += " --homepage=https://www.isp.example/sekai_browser/start.html";
                this._browserProc.Start();
            }
            else
            {
                // An exited browser is replaced with a new process; on this restart path the start
                // page is also passed as a URL to open.
                if (_browserProc.HasExited)
                {
                    this._browserProc = new Process();
                    this._browserProc.StartInfo.FileName = Config.BrowserPath;
                    this._browserProc.StartInfo.Arguments = "--proxy-server=" + Constants.RHOST + ":" + Constants.LPORT;
                    this._browserProc.StartInfo.Arguments += " --user-data-dir=\"" + Config.UserDataPath + "\"";
                    this._browserProc.StartInfo.Arguments += " --load-extension=\"" + Config.ExtentionPath + "\"";
                    this._browserProc.StartInfo.Arguments += " --homepage=https://www.isp.example/sekai_browser/start.html https://www.isp.example/sekai_browser/start.html";
                    this._browserProc.Start();
                }
                else
                {
                    // The message appears only for a user click; in both cases the running browser
                    // is shown and brought to the foreground.
                    if (UserClicked)
                    {
                        System.Windows.MessageBox.Show("既に起動中です。", "セカイブラウザ",
                                              System.Windows.MessageBoxButton.OK);
                    }
                    //既に起動中なら前面に出す
                    Win32API.ShowWindow(this._browserProc.MainWindowHandle, 10); //10 is SW_SHOWDEFAULT
                    Win32API.SetForegroundWindow(this._browserProc.MainWindowHandle);
                }
            }
        }

        /// <summary>
        /// タイマー関数．セッション切断確認を応答待ちから切り離すための切り札
        /// </summary>
        /// <param name="state"></param>
        private void TimerCallback(object state)
        {
            // The lock lets only one tick run at a time, since a tick that reads the file and
            // updates the UI can take longer than the 500 ms period.
            lock (this)
            {
                try
                {
                    // Paths that stop polling dispose the timer and set it to null; a tick that
                    // was already queued returns here.
                    if (this.sessionTimer == null)
                    {
                        return;
                    }

                    //open with fileshare ReadWrite
                    var fileStream = new
                            System.IO.FileStream(Config.AppSettingsPath + "\\log\\ssh.log",
                                                 System.IO.FileMode.Open,
                                                 System.IO.FileAccess.Read,
                                                 System.IO.FileShare.ReadWrite
                                ); //丸ごと読もう
                    // The log is opened with FileShare.ReadWrite so it can be read while cmd still
                    // has it open for writing; the whole file is read on every tick.
                    var streamReader = new
                        System.IO.StreamReader(fileStream, System.Text.Encoding.UTF8);


                    //read all
                    string bf = streamReader.ReadToEnd();
                    streamReader.Close();
                    fileStream.Close();

                    //セッション起動中の場合
                    if (!_isConnected)
                    {
                        //余計な単語は忘れてくれと頼む
                        bf = bf.TrimStart(' ');
                        bf = bf.TrimEnd(' ');

                        // While waiting for a result, the full log contents are written to the
                        // system log on every tick.
                        SBCommon.SystemLog.WriteLine(
                            SBCommon.SystemLog.LOG_LEVEL.WARN, bf);

                        //正常だった場合はメッセージコードOKが現れているはず
                        if (Regex.Match(bf, "OK").Success)
                        {
                            // Tokens are matched as plain substrings anywhere in the log, so any
                            // occurrence of OK counts as success.
                            this._isConnected = true;
                            // UpdateStatus(true) enables the proxy or launches the browser; the
                            // window is then hidden.
                            this.UpdateStatus(true, "",
                                                "ログアウト"
                                                , false);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Visibility = Visibility.Hidden;
                            }));
                        }
                        else
                        {
                            // The checks run in order: authentication failure, session limit,
                            // unresolved host name, then the timeout; the first match ends the
                            // attempt.
                            if (Regex.Match(bf, "AUTH-FAIL").Success)
                            {
                                //sessionTimer を切る
                                sessionTimer.Dispose();
                                // Stops polling before CloseConnection, which also skips its own
                                // dispose because the field is now null.
                                sessionTimer = null;
                                CloseConnection(); //sessionの回収
                                UpdateStatus(false, "エラー1: ユーザー名またはパスワードが間違っています。", "ログイン", true);
                                // Only this failure is also logged with a fixed token; the other
                                // cases log their message through UpdateStatus.
                                SBCommon.SystemLog.WriteLine(SBCommon.SystemLog.LOG_LEVEL.ERROR, "AUTH-FAIL");

                            }
                            else if (Regex.Match(bf, "OVER-LIMIT").Success)
                            {
                                sessionTimer.Dispose();
                                sessionTimer = null;
                                CloseConnection(); //sessionの回収
                                UpdateStatus(false, "エラー2: セッション数が上限(3)に達しています。接続数を減らしていただくか、サンプルネットマイメニュー（コントロールパネル）からセッション切断を実行してください。", "ログイン", true);

                            }
                            else if (Regex.Match(bf, "Could not resolve hostname").Success)
                            {
                                sessionTimer.Dispose();
                                sessionTimer = null;
                                CloseConnection();
                                UpdateStatus(false, "エラー3: サーバーへの接続に失敗しました。インターネット接続ができる状態であるかご確認ください。", "ログイン", true);

                            } else if (_connect_retry_count++ > 30 /*15sec*/)
                            {
                                    //再トライ
                                    sessionTimer.Dispose();
                                    // The post-increment means this branch runs when the counter
                                    // reads 31, that is on the 32nd tick with no token, about 15.5
                                    // s after the first tick at time 0.
                                    sessionTimer = null;
                                    CloseConnection();
                                    // IsRetry true turns the error into a Yes/No box, and Yes
                                    // restarts the login.
                                    UpdateStatus(false, "エラー4: 接続に失敗しました。再接続しますか？", "ログイン", true, true);
                                
                                
                            }
                        }
                    }
                    else 
                    {
                        // While connected, any of NG, closed or error appearing anywhere in the
                        // log (case-sensitive) logs the text and ends the session.
                        if (Regex.Match(bf, "NG").Success || Regex.Match(bf, "closed").Success || Regex.Match(bf, "error").Success)
                        {
                            bf = bf.TrimStart(' ');
                            bf = bf.TrimEnd(' ');
                            SBCommon.SystemLog.WriteLine(SBCommon.SystemLog.LOG_LEVEL.ERROR, bf);
                            LogOutSession();
                        }

                        //検査
                        if (_connect_check_count++ > 600 /* 5 mins*/)
                        {
                            // Because of the post-increment, the port check runs on the 602nd
                            // connected tick, about 5 minutes, and then the counter starts again
                            // from 0.
                            if (CheckPort() == false)
                            {
                                SBCommon.SystemLog.WriteLine(SBCommon.SystemLog.LOG_LEVEL.ERROR, "ポートチェックに失敗");
                                LogOutSession();
                            }
                            // Reset whether or not the check passed, so the next check comes about
                            // 5 minutes later.
                            _connect_check_count = 0;
                            
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any exception in the tick, for example a missing or unreadable log file,
                    // ends the session and shows an OK-only error; a second exception here is
                    // swallowed.
                    try
                    {
                        SBCommon.SystemLog.WriteLine(exception);
                        sessionTimer.Dispose();
                        sessionTimer = null;
                        CloseConnection(); //sessionの回収
                        SBCommon.SystemLog.WriteEvent(exception);
                        UpdateStatus(false, "エラー5: 接続が切断されました。再接続しますか？", "ログイン", true);
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Ends a live session: closes the connection, then on the UI thread resets the flags,
        /// shows the window again and offers a reconnect.
        /// </summary>
        private void LogOutSession()
        {
            try
            {
                CloseConnection(); //sessionの回収

                //丸投げのほうがいいかも
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The flags are cleared here as well as in CloseConnection, so the next login
                    // click starts a new attempt.
                    _isStart = false;
                    _isConnected = false;
                    RADUSERBOX.IsEnabled = true;
                    RADPASSBOX.IsEnabled = true;

                    // This Invoke is already on the UI thread, so it runs inline.
                    this.Dispatcher.Invoke(new Action(() => { this.Visibility = Visibility.Visible; }));
                    // Setting Topmost briefly brings the restored window above other windows; the
                    // 100 ms sleep blocks the UI thread.
                    this.Topmost = true;
                    Thread.Sleep(100);
                    this.Topmost = false;

                    // Already on the UI thread, so the Dispatcher.Invoke inside UpdateStatus runs
                    // inline; IsRetry true gives the Yes/No reconnect prompt.
                    UpdateStatus(false, "エラー5: 接続が切断されました。再接続しますか？", "ログイン", true, true);


                }));
                return;
            }
            catch { }
        }

        /// <summary>
        /// セッションが確率されているかを確認する
        /// </summary>
        /// <returns></returns>
        private bool CheckPort()
        {
            // Checks the tunnel by sending a proxy request to localhost with a Basic
            // Proxy-Authorization header built from the RADUSER and RADPASS variables that
            // connectSsh sets.
            bool connect = false;
            try
            {
                //ベーシック認証のための文字列を作る
                string str_auth = Convert.ToBase64String
                   (
                       Encoding.UTF8.GetBytes(
                       Environment.GetEnvironmentVariable("RADUSER") + ":"
                       + Environment.GetEnvironmentVariable("RADPASS"))
                   );
                //ベーシック認証のためのHTTPリクエスト
                string request = "GET http://localhost HTTP/1.1\r\n"
                               + "Proxy-Authorization: Basic " + str_auth + "\r\n"
                               + "\r\n";
                //ソケットできたぁ！接続できました〜ｗ
                System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();
                // Connects to a fixed port on localhost instead of Constants.LPORT.
                client.Connect("localhost", 5555);

                //要求を文字列に
                byte[] data = Encoding.ASCII.GetBytes(request);

                // ソケットからストリームを取得
                //  NetworkStreamはサーバーと
                //クライアント間でデータをやり取りするストリーム
                System.Net.Sockets.NetworkStream networkStream = client.GetStream();
                // ソケットにデータ（要求）を書き込み
                networkStream.Write(data, 0, data.Length);
                networkStream.Flush();

                //応答を受け取る
                byte[] responseBuffer = new byte[1024]; //バッファ
                // Only the bytes from this one Read are examined; unused buffer bytes become NUL
                // characters in the string, which do not affect the match.
                networkStream.Read(responseBuffer, 0, responseBuffer.Length);

                //文字列に変換
                string str_pong = Encoding.ASCII.GetString(responseBuffer);

                //ソケットを閉じて
                client.Close();

                //200 OKが帰って来たらセッション有効
                if (Regex.Match(str_pong, "HTTP/1.1 200 OK").Success)
                {
                    // Success only if the status line HTTP/1.1 200 OK appears in what was read.
                    connect = true;
                }
                else
                {
                    connect = false;
                }

                // The response text is logged at ERROR level when the check succeeds.
                if (connect == true)
                    SBCommon.SystemLog.WriteLine(SBCommon.SystemLog.LOG_LEVEL.ERROR, str_pong);
            }
            catch (Exception pe)
            {
                // Any connection or socket error leaves connect false, and the caller then logs
                // out.
                SBCommon.SystemLog.WriteLine(SBCommon.SystemLog.LOG_LEVEL.WARN, pe);
            }

            //返す
            return connect;
        }

        /// <summary>
        /// byte化のためのやつ
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private byte[] getBytes(ArgData str)
        {
            // Marshals the struct into a byte array through unmanaged memory: allocate SizeOf
            // bytes, write the struct, copy it out, then free the memory.
            int len = Marshal.SizeOf(str);
            byte[] bytes = new byte[len];
            IntPtr ptr = Marshal.AllocHGlobal(len);
            Marshal.StructureToPtr(str, ptr, true);
            Marshal.Copy(ptr, bytes, 0, len);
            Marshal.FreeHGlobal(ptr);
            return bytes;
        }

        #region NotifyIcon
        //通知アイコン
        NotifyIconWrapper _NotifyIcon = new NotifyIconWrapper();

        #endregion

        /// <summary>
        /// Hover and normal backgrounds for the settings panel, swapped by its MouseEnter and
        /// MouseLeave handlers.
        /// </summary>
        System.Windows.Media.Brush _focusBrush = new SolidColorBrush(Color.FromArgb(255, 16, 71, 133));

        System.Windows.Media.Brush _defaultBrush = new SolidColorBrush(Color.FromArgb(255, 19, 86, 163));
        
        /// <summary>
        /// メインウィンドウのコンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Stays disabled until LoadServerList has loaded the data.
            this.UserInputPanel.IsEnabled = false; //コンテンツ読み込み完了まで有効化しない


            //通常状態にする
            _NotifyIcon.changeicon(0);

        }

      

        /// <summary>
        /// _isStart means a connect attempt or session is in progress; _isConnected means the ssh
        /// log has reported OK.
        /// </summary>
        internal bool _isStart = false;
        internal bool _isConnected = false;
        /// <summary>
        /// The cmd process that hosts ssh; while it is non-null, connectSsh returns without
        /// starting another.
        /// </summary>
        Process _sshProc = null;

        /// <summary>
        /// SSH実行の時に不正終了を複合化する方法が必要だった
        /// </summary>
        /// <param name="user"></param>
        /// <param name="passwd"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        internal void connectSsh(string user, string passwd)
        {
            try
            {
                // Kills every ssh.exe by name first, so a tunnel left over from an earlier session
                // cannot hold the port.
                Win32Util.TerminateProcessByName("ssh.exe");

                _isStart = true;
                // Process-level variables: CheckPort reads them, and child processes started
                // afterwards inherit them.
                Environment.SetEnvironmentVariable("RADUSER", user, System.EnvironmentVariableTarget.Process);
                Environment.SetEnvironmentVariable("RADPASS", passwd, System.EnvironmentVariableTarget.Process);
                // BaseDirectory normally ends with a separator, which is why ssh.exe is appended
                // directly.
                string path = System.AppDomain.CurrentDomain.BaseDirectory;
                try
                {
                    // Returns without starting the timer if a process is already held.
                    if (_sshProc != null)
                    {
                        //再起動プロセス

                        return;
                    }
                    else
                    {
                        //コマンドラインに渡すホスト名を検証
                        if (!Regex.IsMatch(UserDataHolder.Data.SSHOST ?? "", @"^[A-Za-z0-9.:\-]*$"))
                        {
                            // Host names may contain only letters, digits, dots, colons and
                            // hyphens; because of the * quantifier an empty host also passes.
                            throw new ArgumentException("invalid host name");
                        }

                        _sshProc = new Process();
                        // Runs through cmd /C so that the > and 2>&1 in the arguments send both
                        // ssh output streams into the log file that TimerCallback polls.
                        _sshProc.StartInfo.FileName = "cmd.exe";
                        _sshProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                        //ログはリバースリモートコンソール経由
                        _sshProc.StartInfo.Arguments = "/C \"\"" + path + "ssh.exe\" -L " + Constants.LPORT.ToString() + ":" + Constants.RHOST + ":" + Constants.RPORT + " "
                                                                                    + Constants.SSHUSER + "@" + UserDataHolder.Data.SSHOST
                                                                                    + " -i \"" + (Config.PubkeyPath) + "\""
                                                                                    + " -p " + UserDataHolder.Data.SSPORT
                                                                                    + " -F \"" + Config.SSHConfigPath + "\""
                                                                                    + " > \"" + Config.AppSettingsPath + "log\\ssh.log\" 2>&1\"";

                        // With shell execute, output cannot be read through StandardOutput, so the
                        // log file carries the results.
                        _sshProc.StartInfo.UseShellExecute = true; /* must be true */

                       _sshProc.Start();

                        // Blocks the calling thread for 1.5 s before polling starts.
                        System.Threading.Thread.Sleep(1500); //少し待ってあげる
                        
                    }
                    SBCommon.SystemLog.WriteLine(SBCommon.SystemLog.LOG_LEVEL.INFO, "start ssh connection.");

                    /* check connectivity */
                    _connect_retry_count = 0;
                    // The due time of 0 makes the first tick fire at once, then every 500 ms; the
                    // retry counter is reset just before so each attempt gets the full wait.
                    sessionTimer = new System.Threading.Timer(TimerCallback, null, 0, MainWindow._TimerElapse);
                    
                }
                catch (AccessViolationException e)
                {
                    // Both rethrows hand the exception to the outer catch, which cleans up.
                    throw e;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            catch (Exception e)
            {
                // On any failure: log it, tear down the connection and reset the UI with no
                // message box.
                SBCommon.SystemLog.WriteLine(e);
                CloseConnection();
                Console.WriteLine(e.Message);
                //ここで告知
                UpdateStatus(false, "", "ログイン");
            }
        }




        /// <summary>
        /// SSHコンソールを読みだしちゃうぞー
        /// </summary>
        private void ReadConsole()
        {
            // Reads the redirected standard output line by line until it ends, and swallows any
            // exception.
            try
            {
                var sr = _sshProc.StandardOutput;
                string str = sr.ReadLine();
                while (str != null)
                {
                    //読み込む
                    str = sr.ReadLine();
                }
            }
            catch { }

        }


       /// <summary>
       /// Set only when the config loads; Window_Loaded skips the downloads when it is false.
       /// </summary>
       bool _initializeSuccess = false;
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Initialized(object sender, System.EventArgs e)
        {
            try
            {
                // User data loads before the constants, and the success flag is set only after
                // both have loaded.
                UserDataHolder.LoadData();
                Constants.LoadData();
                _initializeSuccess = true;
                CEngine ie = new CEngine();
                // The current proxy settings are captured before anything changes them, so that
                // disconnecting and closing can restore them.
                _proxyOverride = ie.GetProxyOverride();
                _proxyServer = ie.GetProxyName();
                // With saved USEPROXY 1, DisableProxyNC runs on a background task right at
                // startup.
                if (UserDataHolder.Data.USEPROXY == 1)
                {
                    Task.Factory.StartNew(new Action(() =>
                    {
                        ie = new CEngine();
                        ie.DisableProxyNC();
                    }));
                }
            }
            catch (Exception exc)
            {
                // A load failure leaves _initializeSuccess false and follows the repair-and-close
                // path.
                SBCommon.SystemLog.WriteLine(exc);
                Console.WriteLine(exc.Message);
                _initializeSuccess = false;
                System.Windows.MessageBox.Show("セカイブラウザに必要なファイルが破損しております。\r\n" + "OKボタンをクリックすると修復方法のサイトが開きます"
                                             , "セカイブラウザ"
                                             , System.Windows.MessageBoxButton.OK);
                Process.Start(sekaibrowser.Properties.Resources.TroubleShootURL);


                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _forceclose = true;
                    this.Close();
                }));

            }

        }

        /// <summary>
        /// SSHセッション終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ssh_Closed(object sender, EventArgs e)
        {
            
        }

       
        

       


        /// <summary>
        /// ソフトウェア専用のステータスを書き出す
        /// 
        /// この関数は、ダイアログアニメーション表示後に呼ばれる
        /// 
        /// </summary>
        /// <param name="sc"></param>
        private void UpdateStatus(bool sc, string label, string button, bool showmsg = false, bool IsRetry=false)
        {
            //ユーザーステータスを切り替える
            UserDataHolder.IsConnection = sc;

            // Filled inside the synchronous Invoke below and read after it returns, so a Yes
            // answer can restart the login.
            MessageBoxResult mbr = MessageBoxResult.No;

            this.Dispatcher.Invoke(new Action(() =>
            {
                //先にブラウザとカーネルを止めてから
                if (!sc)
                {
                    //プロキシを無効化
                    if (this.useProxy.IsChecked == true)
                    {
                        // Proxy restore runs on a task: the captured override is put back, and the
                        // proxy name is cleared only when none was captured.
                        Task.Factory.StartNew(new Action(() =>
                        {
                            CEngine ie = new CEngine();
                            if (_proxyOverride != null)
                                ie.SetProxyOverride(_proxyOverride);

                            if (_proxyServer == null)
                            {
                                ie.SetProxyName("");
                            }

                            ie.DisableProxy();



                        }));
                    }

                    // An empty label means nothing is logged.
                    if (label.Length > 0)
                    {
                        SystemLog.WriteLine(SystemLog.LOG_LEVEL.ERROR, label);
                    }

                    try
                    {
                        // Kills ssh.exe by name on every disconnect, even after CloseConnection
                        // has already done so.
                        Win32Util.TerminateProcessByName("ssh.exe");
                    }
                    catch
                    {

                    }
                    // Status 0 marks the idle state, and the tray icon is reset to match.
                    UserDataHolder.CurrentStatus = 0;

                    _NotifyIcon.changeicon(0);

                    // A message box is shown only with showmsg; IsRetry picks Yes/No instead of
                    // OK.
                    if (showmsg)
                    {
                        if (IsRetry)
                        {
                            mbr = System.Windows.MessageBox.Show(label, "セカイブラウザ",
                                                          System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Error);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(label, "セカイブラウザ",
                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }


                }
                else
                {
                    // On connect the tray icon follows CurrentStatus, which ServerChoice set from
                    // the chosen server's status; without the proxy option the browser process is
                    // started instead.
                    _NotifyIcon.changeicon(UserDataHolder.CurrentStatus);
                    //プロキシの設定
                    if (this.useProxy.IsChecked == true)
                    {
                        // The task captures the current override and proxy name, sets the override
                        // to <local>, points the proxy at RHOST:LPORT and opens the start page in
                        // the default browser.
                        Task.Factory.StartNew(new Action(() =>
                        {
                            CEngine ie = new CEngine();
                            _proxyOverride = ie.GetProxyOverride();
                            if (_proxyOverride != null)
                                ie.SetProxyOverride("<local>");
                            _proxyServer = ie.GetProxyName();

                            ie.EnableProxy(Constants.RHOST + ":" + Constants.LPORT);

                            Process.Start("https://www.isp.example/sekai_browser/start.html");
                        }));
                    }
                    else
                    {
                        //ブラウザ起動
                        StartBrowser();
                    }
                }


                //Dialogをすぐのぞけるように
                LoadingImage.Visibility = Visibility.Hidden;

                // Both flags follow sc, so a failure clears them and a success sets them.
                _isConnected = sc;

                _isStart = sc;
                // The button is re-enabled in every case, with its label set by the caller.
                this.loginbutton.IsEnabled = true;
                this.loginbutton.Content = button;
                // The credential boxes and proxy settings are locked while connected and unlocked
                // otherwise.
                this.RADUSERBOX.IsEnabled = !sc;
                this.RADPASSBOX.IsEnabled = !sc;

                this.ProxySettings.IsEnabled = !sc;
            }
            ));

            // Yes on the retry prompt posts a new login; _isStart was just cleared, so the handler
            // starts a fresh attempt.
            if (mbr == MessageBoxResult.Yes)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    LoginButton_Click(this, new RoutedEventArgs());
                }));
            }
        }

       

    /// <summary>
    /// rendering後始動
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hides the update banner row at startup; LoadUpdateXml adds the 30 units back when an
            // optional update exists.
            this.Height = this.Height - 30;
            MainGrid.RowDefinitions[2].Height = new GridLength(0);
            // After a failed config load, no downloads start.
            if (_initializeSuccess == false)
                return;

            LoadingImage.Visibility = Visibility.Visible;
            ServerLoadingMessage.Visibility = Visibility.Visible;

            //サーバーリスト読み込み開始
            this.ReadServerList(0);
            // Both downloads start in parallel, each with its own payload and retry count.
            this.ReadPubKey(0);


            //保存ボタン回りの設定
            RADUSERBOX.Text = UserDataHolder.Data.RADUSER;
            // The saved credentials are filled in before the placeholders are set, so a hint
            // appears only when a saved value is empty.
            RADPASSBOX.Password = Util.pwddec(UserDataHolder.Data.RADPASS);
           


            // The check boxes show the saved 0/1 flags.
            SaveCheck.IsChecked = UserDataHolder.Data.SAVEINFO == 1;
            useProxy.IsChecked = UserDataHolder.Data.USEPROXY == 1;

            // Placeholder texts begin with a full-width space, which is part of the text shown in
            // the boxes.
            _placeHolderText = "　ユーザー名";
            setPlaceholder(RADUSERBOX);
            _placeHolderTextPasswd = "　パスワード";
            setPlaceholderPasswd(RADPASSBOX);

        }

        

        /// <summary>
        /// こちらはUIスレッドから接続を切って接続しなおす場合、呼ぶ
        /// </summary>
        public void RestartConnectionDelegate()
        {
            // Queued on the UI thread: close, then reconnect with the current box values;
            // connectSsh blocks that thread for its 1.5 s wait.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                CloseConnection();
                connectSsh(RADUSERBOX.Text, RADPASSBOX.Password);
            }));
        }

        /// <summary>
        /// こちらはUIスレッドから接続を開くの呼ぶ
        /// </summary>
        public void StartConnectionDelegate()
        {
            // Invoke blocks the caller until connectSsh returns on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                connectSsh(RADUSERBOX.Text, RADPASSBOX.Password);
            }));
        }

        /// <summary>
        /// Stops polling, kills the ssh host process and any ssh.exe, and clears the connection
        /// fields; errors are logged and do not propagate.
        /// </summary>
        private void CloseConnection()
        {
            /* タイマーが入ってるとSocketError Exceptionが起こるので　*/
            try
            {
                if (sessionTimer != null)
                {
                    try
                    {

                        // The timer is disposed before the process is killed, and then nulled so
                        // later ticks return early.
                        sessionTimer.Dispose();
                        sessionTimer = null;
                    }
                    catch (Exception e) { SystemLog.WriteLine(e); }
                }
                if (_sshProc != null)
                {
                        // The cmd process is terminated by handle and then every ssh.exe is killed
                        // by name, since ending cmd does not end the ssh child it started.
                        Win32API.TerminateProcess(_sshProc.Handle, 0);

                        Win32Util.TerminateProcessByName("ssh.exe");
                _sshProc.Close();
                _sshProc.Dispose();
                
                }

                // The fields are reset even when no process existed, so callers always leave with
                // _isStart and _isConnected false.
                _sshProc = null;
                _isStart = false;
                _isConnected = false;

            }
            catch (Exception e)
            {
                SBCommon.SystemLog.WriteLine(e);
            }
        }

        #region ボタン

        /// <summary>
        /// Goes through the normal closing path, including the confirmation prompt.
        /// </summary>
        private void closelbl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 閉じた時のイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Forced closes skip the prompt and cleanup entirely.
            if (_forceclose) return;

            System.Threading.Thread.Sleep(200);

            //このソフトを閉じるときアラートも出さずに終了プロキシをオフにしてしまう => 修正
            if (_isStart)
            {
                // The prompt mentions the live connection when _isStart is set; No cancels the
                // close in both cases.
                MessageBoxResult mbr = System.Windows.MessageBox.Show(
                                                        "現在接続中ですが終了しますか？",
                                                        "セカイブラウザ", System.Windows.MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            else
            {
                MessageBoxResult mbr = System.Windows.MessageBox.Show(
                                                        "セカイブラウザを終了しますか？",
                                                        "セカイブラウザ", System.Windows.MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            //直ちにブラウザを停止
            if (_browserProc != null)
            {
                try
                {
                    // The browser is killed by handle; a failure, such as a process that has
                    // already exited, is ignored.
                    Win32API.TerminateProcess(_browserProc.Handle, 0);
                }
                catch { }
            }

            // Tears down the tunnel after the browser is stopped.
            CloseConnection();


            try
            {
                _NotifyIcon.Dispose();
            }
            catch { }



        }

        #endregion

        /// <summary>
        /// Shows the update banner row the same way as the optional-update path.
        /// </summary>
        private void testbutton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainGrid.RowDefinitions[2].Height = new GridLength(30);
                this.Height = this.Height + 30;
            }
            catch (Exception) { }


        }

        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            
        }



        /// <summary>
        /// Ends the nested frame pushed by DoEvents.
        /// </summary>
        private object ExitFrames(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends once a Background-priority operation runs, so
        /// pending higher-priority work is processed first.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame nestedFrame = new DispatcherFrame();
            DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrames);
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke
                                (System.Windows.Threading.DispatcherPriority.Background,
                                exitFrameCallback,
                                nestedFrame);
            System.Windows.Threading.Dispatcher.PushFrame(nestedFrame);
        }

        /// <summary>
        /// Picks a server for the region chosen by the user and stores its host, port, name and
        /// status; returns false when none is usable or the list cannot be read.
        /// </summary>
        private bool ServerChoice()
        {
            try
            {
                //OKだったらホストを指定してあげる
                List<XmlNode> listOk = new List<XmlNode>();
                List<XmlNode> listBusy = new List<XmlNode>();
                List<XmlNode> listCrowded = new List<XmlNode>();


                //地域番号の取得
                int regioncode = UserDataHolder.Data.SELECTION + 1;
                //選択した地点コードを元にサーバーをセレクト


              

                foreach (XmlNode node in ServerList.SettingsNode)
                {
                    //停止中のサーバーは含めない
                    var stat = int.Parse(node.Attributes.GetNamedItem("status").Value);
                    // Status 0 servers are skipped; the region attribute is a comma list matched
                    // against SELECTION + 1, so selection 0 matches a node with region "1,3".
                    if (stat != 0)
                    {
                        //そして地域が該当するかを調べる
                        var regions = node.Attributes.GetNamedItem("region").Value.Split(',');
                        foreach (var region in regions)
                        {
                            if (int.Parse(region) == regioncode)
                            {
                                // Only statuses 1, 2 and 3 are collected; other non-zero values
                                // are ignored.
                                if (1 == stat)
                                {
                                    //空いてるサーバーを追加
                                    listOk.Add(node);

                                } else if (2 == stat)
                                {
                                    //取り込み中なサーバーを追加
                                    listBusy.Add(node);

                                } else if (3 == stat)
                                {
                                    //混雑中のサーバーを追加
                                    listCrowded.Add(node);

                                }

                                
                            }
                        }
                    }
                }



                // 空いてるサーバーが無い場合は、取り込み中を
                List<XmlNode> srvlist = null;
                // Tiers are checked in order free, busy, crowded, and only the first non-empty
                // tier is drawn from.
                if (listOk.Count > 0)
                {
                    srvlist = listOk;
                } else if (listBusy.Count > 0)
                {
                    srvlist = listBusy;
                } else if (listCrowded.Count > 0)
                {
                    srvlist = listCrowded;
                }

                // With no usable server, the host is cleared and saved so the stored data shows no
                // selection, and the caller reports that no server was found.
                if (srvlist == null)
                {
                    //問題報告機能用に空情報を
                    UserDataHolder.Data.SSHOST = "";
                    UserDataHolder.Data.SSPORT = 0;
                    UserDataHolder.SaveData();

                    UserDataHolder.CurrentSelectHost = UserDataHolder.Data.SSHOST;
                    UserDataHolder.CurrentStatus = 0;

                    return false; //サーバーなし
                } else
                { 
                //サーバー台数確認
                int servercount = srvlist.Count;

                // The seed is the hash of the current time.
                DateTime now = DateTime.Now;

                //ランダム生成のシードを与えてあげて
                Random rnd = new Random(now.GetHashCode());
                //最大 - 最小で乱数を作る
                var randomIndex = rnd.Next(0, servercount);
                

                // The index is drawn from 0 up to count minus 1, so with three servers it is 0, 1
                // or 2.
                try
                {
                    XmlNode choosen = srvlist[randomIndex];

                    // Host and port are saved before the name is set, so SSNAME is not part of
                    // that SaveData call.
                    UserDataHolder.Data.SSHOST = choosen.Attributes.GetNamedItem("host").Value;
                    UserDataHolder.Data.SSPORT = int.Parse(choosen.Attributes.GetNamedItem("port").Value);
                    UserDataHolder.SaveData();

                    UserDataHolder.Data.SSNAME = choosen.Attributes.GetNamedItem("name").Value;
                    UserDataHolder.CurrentSelectHost = UserDataHolder.Data.SSHOST;

                    //サーバーの状態を記録
                    UserDataHolder.CurrentStatus = int.Parse(choosen.Attributes.GetNamedItem("status").Value);
                }
                catch (Exception)
                {

                }
                // Returns true once a tier was non-empty, including when reading the chosen node's
                // attributes threw in the inner try.
                return true; //正常終了
                }
                

            } catch (Exception )
            {
                // For example a non-numeric status or region attribute ends here.
                return false;
            }
        }

        /// <summary>
        /// ヘルパー関数（バグ対策）
        /// </summary>
        /// <returns></returns>
        private bool Validate()
        {
            //ユーザー名のValidate
            if (RADUSERBOX.Text.Length < 2)
            {
                // The length check comes first so that the two character checks below cannot index
                // past the end.
                System.Windows.MessageBox.Show("ユーザー名の入力に誤りがあります。\r\n"
                                             + "ユーザー名はアルファベット2文字と数字の組み合わせになります。\r\n"
                                             + "例）sk123456", "セカイブラウザ",
                                              System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return false;
            }


            // The name must start with lowercase sk; the comparison is case-sensitive and the rest
            // of the name is not checked.
            if (RADUSERBOX.Text[0] != 's' || RADUSERBOX.Text[1] != 'k')
            {
                System.Windows.MessageBox.Show("ユーザー名の入力に誤りがあります。\r\n"
                                             + "ユーザー名はアルファベット2文字と数字の組み合わせになります。\r\n"
                                             + "例）sk123456", "セカイブラウザ",
                                              System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return false;
            }


            return true;
        }



        /// <summary>
        /// ログインボタンが押された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoginButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
           

            try
            {
                // A placeholder flag means the box still shows its hint text, which counts as no
                // input.
                if (isPlaceHolder || isPlaceHolderPasswd)
                {
                    System.Windows.MessageBox.Show("ユーザー名またはパスワードを入力してください。", "セカイブラウザ",
                                             System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }

                if (!Validate())
                {
                    return;
                }

                LoadingImage.Visibility = Visibility.Visible;
                // When idle, the proxy warning must be accepted before the inputs are locked and
                // settings saved; when a session is running, the inputs are just locked and the
                // task below disconnects.
                if (!_isStart)
                {
                    // Short-circuit evaluation means the warning is shown only when proxy mode is
                    // chosen.
                    if (this.useProxy.IsChecked == true
                        && System.Windows.MessageBoxResult.Yes != System.Windows.MessageBox.Show(
                                "既存のブラウザの利用を終了する場合、必ずタスクトレイのアイコンを右クリックし、セカイブラウザを終了してください。\r\nセカイブラウザ起動中のまま、シャットダウンや再起動を行いプログラムが強制終了してしまうと、ブラウジングができない状態となります。\r\n万一、誤って強制終了してしまった場合は、プロキシ設定を手動で解除していただくか、セカイブラウザを再度起動してください。",
                                "セカイブラウザ",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Information))
                    {
                        // 「いいえ」選択で処理キャンセル
                        LoadingImage.Visibility = Visibility.Hidden;
                        return;
                    }

                    loginbutton.IsEnabled = false;
                    RADUSERBOX.IsEnabled = false;
                    RADPASSBOX.IsEnabled = false;

                    //自動ログインのチェックを見て
                    if (this.SaveCheck.IsChecked == true)
                    {
                        UserDataHolder.Data.RADUSER = RADUSERBOX.Text;
                        // The password is stored only in the encoded form from Util.pwdenc; with
                        // saving off, both fields are blanked.
                        UserDataHolder.Data.RADPASS = Util.pwdenc(RADPASSBOX.Password); //無印暗号だよん
                    }
                    else
                    {
                        UserDataHolder.Data.RADUSER = "";
                        UserDataHolder.Data.RADPASS = "";
                    }
                    UserDataHolder.Data.SAVEINFO = this.SaveCheck.IsChecked == true ? 1 : 0;
                    UserDataHolder.Data.USEPROXY = this.useProxy.IsChecked == true ? 1 : 0;
                    // Settings are saved before connecting, so they persist even if the connection
                    // fails.
                    UserDataHolder.SaveData();
                }
                else
                {
                    loginbutton.IsEnabled = false;
                    RADUSERBOX.IsEnabled = false;
                    RADPASSBOX.IsEnabled = false;
                }
               

                //取得しとくべしユーザーとパスは
                string user = RADUSERBOX.Text;
                // The credentials are read on the UI thread because the task below must not touch
                // the controls.
                string pass = RADPASSBOX.Password;
                //コワイのでタスクでここからは状態を保障しない
                System.Threading.Tasks.Task.Factory.StartNew(new Action(() =>
                {
                    // Checked again inside the task and set to true before ServerChoice, so a
                    // second click during server selection takes the disconnect branch.
                    if (!_isStart)
                    {
                        _isStart = true;

                        //最初に最もよくあるエラー
                        if (!ServerChoice())
                        {
                            // The failure is reported on the UI thread, and UpdateStatus clears
                            // the flags again.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                System.Windows.MessageBox.Show("接続可能なサーバーが見つかりませんでした。", "セカイブラウザ",
                                                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                //各オブジェクトを再度有効化
                                RADUSERBOX.IsEnabled = true;
                                RADPASSBOX.IsEnabled = true;
                                UpdateStatus(false, "", "ログイン");
                            }));

                            return;
                        }

                        //強引に発射
                        connectSsh(user, pass);
                    }
                    else
                    {
                        // Disconnect path: tear down, then reset the UI with no message.
                        CloseConnection();
                        UpdateStatus(false, "", "ログイン");
                    }

                   
                }));

            }
            catch (Exception)
            {
                //ログインセッションを殺す処置
                CloseConnection();
                // Any exception on the UI side kills the session and restores the inputs.
                RADUSERBOX.IsEnabled = true;
                RADPASSBOX.IsEnabled = true;
                LoadingImage.Visibility = Visibility.Hidden;
                UpdateStatus(false, "", "ログイン");
            }
        }

        /// <summary>
        /// 設定メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Opens the settings dialog modally, owned by this window.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow sw = new SettingsWindow();
            sw.Owner = this;
            sw.ShowDialog();
        }

        #region イベントハンドラ

        /// <summary>
        /// Pointer position inside the window where the drag started; 0,0 means it has not been
        /// captured yet.
        /// </summary>
        private double _preX = 0;
        private double _preY = 0;
        //移動流用
        private bool _InMove = false;
        /// <summary>
        /// Arms a drag; the grab point is captured on the first move event.
        /// </summary>
        private void HeaderPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _preX = 0;
            _preY = 0;
            _InMove = true;
        }

        private void HeaderPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_InMove != true)
                return;

            // Releasing the button ends the drag and clears the grab point.
            if (e.LeftButton!=MouseButtonState.Pressed )
            {
                _InMove = false;
                _preX = 0;
                _preY = 0;
                return;
            }

            // Grab at (40,10) and move to (45,12): the window shifts by +5,+2, which puts the
            // pointer back near (40,10) relative to the window.
            if (_preX == 0 && _preY == 0)
            {
                _preX = e.GetPosition(this).X;
                _preY = e.GetPosition(this).Y;
            }
            double offsetX = e.GetPosition(this).X - _preX;
            double offsetY = e.GetPosition(this).Y - _preY;
            this.Left = this.Left + offsetX;
            this.Top = this.Top + offsetY;
        }

        private void minimizelbl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void SettingsPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the panel's context menu on any mouse button press.
            SettingsPanel.ContextMenu.IsOpen = true;
        }

        private void minimizelbl_MouseEnter(object sender, MouseEventArgs e) { }

        private void minimizelbl_MouseLeave(object sender, MouseEventArgs e) { }

        private void closelbl_MouseEnter(object sender, MouseEventArgs e) { }

        private void closelbl_MouseLeave(object sender, MouseEventArgs e) { }

        private void SettingsPanel_MouseEnter(object sender, MouseEventArgs e)
        {
             
                SettingsPanel.Background = _focusBrush;
            
        }

        private void SettingsPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            
                SettingsPanel.Background = _defaultBrush;
            
        }


        /// <summary>
        /// ハイパ－リンク
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link target with the shell and marks the event handled.
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }


        /// <summary>
        /// パスワード再表示チェックボックス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowPasswd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the placeholder is shown, the mask is left off so the hint stays readable.
                if (!this.isPlaceHolderPasswd)
                {
                    RADPASSBOX.Unmasked = this.ShowPasswd.IsChecked.Value;
                }
            }
            catch { }
        }

        /// <summary>
        /// アプリケーションを安全に終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Uses the normal close path with its confirmation.
            this.Close();
        }

        #endregion

        private void RADUSERBOX_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus the hint is cleared only while it is showing, so typed text survives.
            removePlaceHolder((TextBox)sender);
        }

        private void RADUSERBOX_LostFocus(object sender, RoutedEventArgs e)
        {
            setPlaceholder((TextBox)sender);
        }


        //*********プレースホルダー処理************
        bool isPlaceHolder = true;
        /// <summary>
        /// isPlaceHolder and this text apply only to the user-name box; the password box has its
        /// own pair.
        /// </summary>
        string _placeHolderText;
        //Putting placeholder text into a control and styling the control 
        //with gray color
        void setPlaceholder(System.Windows.Controls.TextBox sender)
        {
            // The flag is cleared first and set again only if the box is empty, so typed text is
            // never treated as a placeholder.
            isPlaceHolder = false;
            if (string.IsNullOrEmpty(sender.Text))
            {
                sender.Text = _placeHolderText;
                sender.Foreground = System.Windows.Media.Brushes.Gray;
                isPlaceHolder = true;
            }
        }

        //Removing the placeholder text and setting black foreground color
        void removePlaceHolder(System.Windows.Controls.TextBox sender)
        {
            // Clears the box only when it holds the hint, which keeps real input when focus
            // returns.
            if (isPlaceHolder)
            {
                sender.Text = "";
                sender.Foreground = System.Windows.Media.Brushes.Black;
                isPlaceHolder = false;
            }

        }
        //*********プレースホルダー処理************




        //*********プレースホルダー処理************
        bool isPlaceHolderPasswd = true;
        string _placeHolderTextPasswd;

        private void RADPASSBOX_GotFocus(object sender, RoutedEventArgs e)
        {
            removePlaceHolderPasswd((CustomTextBox)sender);
        }

        private void RADPASSBOX_LostFocus(object sender, RoutedEventArgs e)
        {
            setPlaceholderPasswd((CustomTextBox)sender);
        }

        //Putting placeholder text into a control and styling the control 
        //with gray color
        void setPlaceholderPasswd(CustomTextBox sender)
        {
            // Same pattern as the user box, but the box is unmasked so the hint is readable in a
            // password control.
            isPlaceHolderPasswd = false;
            if (string.IsNullOrEmpty(sender.Password))
            {
                //マイナー問題対応だよん
                RADPASSBOX.Password = "";
                sender.Unmasked = true;
                
                sender.Password = _placeHolderTextPasswd;
                sender.Foreground = System.Windows.Media.Brushes.Gray;
                isPlaceHolderPasswd = true;
            }
        }

        //Removing the placeholder text and setting black foreground color
        void removePlaceHolderPasswd(CustomTextBox sender)
        {
            if (isPlaceHolderPasswd)
            {
                // When the hint is removed, masking follows the show-password check box again.
                sender.Unmasked = this.ShowPasswd.IsChecked.Value;
                sender.Password = "";
                sender.Foreground = System.Windows.Media.Brushes.Black;
                isPlaceHolderPasswd = false;
            }
        }
        //*********プレースホルダー処理************



        private void WindowsFormHost_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            //pictureboxのローディングアイコンを出したい，んだけど
            WindowsFormsHost host = (WindowsFormsHost)sender;
            // If the child is not a PictureBox, the cast throws and the loading image is left
            // unset.
            try
            {
                // 中身を取り出す
                System.Windows.Forms.PictureBox picBox = (System.Windows.Forms.PictureBox)host.Child;

                // 任意の処理を行う
                picBox.Image = Properties.Resources.loading;
                picBox.BackColor = System.Drawing.Color.Transparent;
                

            }
            catch (Exception)
            {
            }

            
        }

        /// <summary>
        /// On a normal close, restores the proxy settings captured earlier and saves the
        /// credentials and options.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (this._forceclose)
                    return;

                //プロキシ回復のために必要・・・
                CEngine ie = new CEngine();
                // The captured override is restored, and the proxy name is cleared only when none
                // was captured.
                if (_proxyOverride != null)
                    ie.SetProxyOverride(_proxyOverride);
                if (_proxyServer == null)
                    ie.SetProxyName("");
                ie.DisableProxyNC();

                //終了時に各値を保存
                if (SaveCheck.IsChecked==true)
                {
                    // Placeholder text is never saved; an empty string is stored instead.
                    if (isPlaceHolder)
                        UserDataHolder.Data.RADUSER = "";
                    else
                        UserDataHolder.Data.RADUSER = RADUSERBOX.Text;

                    if (isPlaceHolderPasswd)
                        UserDataHolder.Data.RADPASS = "";
                    else
                        UserDataHolder.Data.RADPASS = Util.pwdenc(RADPASSBOX.Password);
                }

                else
                {
                    UserDataHolder.Data.RADUSER = "";
                    UserDataHolder.Data.RADPASS = "";
                }
                // Options are saved whether or not credentials are kept.
                UserDataHolder.Data.SAVEINFO = SaveCheck.IsChecked == true ? 1 : 0;
                UserDataHolder.Data.USEPROXY = this.useProxy.IsChecked == true ? 1 : 0;
                UserDataHolder.SaveData();
            }catch (Exception exc) { SBCommon.SystemLog.WriteLine(exc); }
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // Opens the version dialog modally, owned by this window.
            VersionWindow vw = new VersionWindow();
            vw.Owner = this;
            vw.ShowDialog();
        }

        private void Hyperlink_RequestNavigate_1(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                var prompt = System.Windows.MessageBox.Show(
                                "セカイブラウザのアップデートがあります。\r\n" +
                                "ダウンロードURLを表示しますか？",
                                "セカイブラウザ",
                                System.Windows.MessageBoxButton.YesNo);
                // The download page is opened only on Yes and only for an absolute http or https
                // URL.
                if (prompt == MessageBoxResult.Yes && IsWebUrl(UpdateUri.downloadurl))
                {
                    Process.Start(UpdateUri.downloadurl);
                }
            }catch (Exception exc) { SBCommon.SystemLog.WriteLine(exc); }
        }

        /// <summary>
        /// http または https の絶対URLかどうかを確認する
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
