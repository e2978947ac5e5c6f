/*
 * Keeps a process-wide catalogue of game clients and drives their lifecycle: discovery from a
 * remote service or a cached config, install detection through the Windows registry, setup
 * download and launch, stored login data and auto-login flags, and icons. Native calls go through
 * ClientManagerImport, and each runs on a pool thread through Task.Run. InitAsync must run first.
 * It sets up the native SDK and the user account, refreshes the remote UI config, builds the
 * client list and then loads icons. Every state change on a stored Client is reported through
 * ClientChanged with a clone, and access to the shared _clients list is done under a lock on the
 * list itself.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Ixtelin.Evnelia.Model.ClientManager;
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services.ClientManager.Remote;
using Ixtelin.Evnelia.Services.ClientManager.Remote.Models;
using Ixtelin.Evnelia.Services.System;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Ixtelin.Evnelia.Services.ClientManager
{
    /// <summary>
    /// Singleton service with a private constructor, reached only through Default. Public methods
    /// look up the stored Client by ClientType and change that instance. Callers only ever receive
    /// clones of it.
    /// </summary>
    public class ClientManagerService
    {
        /// <summary>
        /// Holds the account and password pair read back from the native SDK for one client type.
        /// It is used only to fill a Client in FillClientConfigAsync.
        /// </summary>
        private class ClientConfig
        {
            public string Account
            {
                get;
                set;
            }
            public string Password
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Created once in the static constructor, so every caller shares the same client list,
        /// remote service and listening state.
        /// </summary>
        private static ClientManagerService _default;
        public static ClientManagerService Default
        {
            get
            {
                return ClientManagerService._default;
            }
        }
        /// <summary>
        /// Raised with a null sender. The args carry a clone of the changed Client, so handlers
        /// cannot change the stored instance through the event.
        /// </summary>
        public event EventHandler<ClientEventArgs> ClientChanged;
        private void RaiseClientChanged(Client client, ClientChangeTypes changeType)
        {
            this.RaiseClientChanged(client, changeType, 0);
        }
        /// <summary>
        /// The change code defaults to 0 through the two-argument overload. UpdateClientAsync
        /// passes its own code so handlers can tell where an update came from.
        /// </summary>
        private void RaiseClientChanged(Client client, ClientChangeTypes changeType, int changeCode)
        {
            ClientEventArgs e = new ClientEventArgs(client.Clone(), changeType, changeCode);
            RaiseClientChanged(e);
        }
        /// <summary>
        /// Copies the delegate to a local first, so a handler unsubscribing between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void RaiseClientChanged(ClientEventArgs e)
        {
            EventHandler<ClientEventArgs> clientChanged = this.ClientChanged;
            if (clientChanged != null)
            {
                clientChanged(null, e);
            }
        }
        /// <summary>
        /// Master list of supported clients. It is always locked on itself before being read or
        /// changed. The Client objects inside are changed outside the lock.
        /// </summary>
        private List<Client> _clients = new List<Client>();
        /// <summary>
        /// Maps a ClientType to its remote icon URL. It is filled during InitClientsAsync and read
        /// only by LoadAllClientIconAsync. The first URL seen for a type is kept.
        /// </summary>
        private Dictionary<string, string> _clientIconUrls = new Dictionary<string, string>();
        /// <summary>
        /// Parses a registry detection spec of the form root\subkey, optionally followed by
        /// &gt;valueName and then =value. For example, "HKEY_CURRENT_USER\Software\Game&gt;Path"
        /// gives root "HKEY_CURRENT_USER", sub "Software\Game" and valueName "Path". The valueName
        /// and the value may contain only word characters, so a value holding spaces or dots does
        /// not match.
        /// </summary>
        private Regex _registryRegex = new Regex("^(?<root>\\w+)\\\\(?<sub>[^>]+)([>](?<valueName>\\w+)([=](?<value>\\w+))?)?$");
        private ClientManagerRemoteService _remoteService;
        /// <summary>
        /// Tracks whether the native listener was started through StartListenAsync. It guards
        /// against starting or stopping twice.
        /// </summary>
        private bool _isListening;
        public bool IsListening
        {
            get
            {
                return this._isListening;
            }
            private set
            {
                this._isListening = value;
            }
        }
        private bool _isInitializing;
        public bool IsInitializing
        {
            get
            {
                return this._isInitializing;
            }
            // Fires IsInitializingChanged only on a real transition, so setting the same value
            // twice raises nothing.
            private set
            {
                if (this._isInitializing != value)
                {
                    this._isInitializing = value;
                    this.RaiseIsInitializingChanged();
                }
            }
        }
        public event EventHandler IsInitializingChanged;
        private void RaiseIsInitializingChanged()
        {
            EventHandler isInitializingChanged = this.IsInitializingChanged;
            if (isInitializingChanged != null)
            {
                isInitializingChanged(this, EventArgs.Empty);
            }
        }
        static ClientManagerService()
        {
            ClientManagerService._default = new ClientManagerService();
        }
        private ClientManagerService()
        {
            // The remote service is created once and reused for the client-type, client-detail and
            // UI-config requests.
            this._remoteService = new ClientManagerRemoteService();
        }
        /// <summary>
        /// The order matters. The SDK must be initialised before the account is set, and the native
        /// login data must be in place before InitClientsAsync reads it through
        /// FillClientConfigAsync. IsInitializing is cleared before icons load, so the list is
        /// usable while icons arrive through ClientChanged events. No try/finally guards the flag,
        /// so an exception from any step leaves IsInitializing true.
        /// </summary>
        public async Task InitAsync(string userAccount)
        {
            this.IsInitializing = true;
            await this.InitConfigAsync();
            await this.SetUserAccountAsync(userAccount);
            await this.RefreshConfigAsync();
            await this.InitClientsAsync();
            this.IsInitializing = false;
            await this.LoadAllClientIconAsync();
        }
        /// <summary>
        /// Disposing only stops the native listener. The client list and config are left as they
        /// are.
        /// </summary>
        public async Task DisposeAsync()
        {
            await this.StopListenAsync();
        }
        public async Task StartListenAsync()
        {
            if (this.IsListening)
            {
                return;
            }
            // The native start call blocks, so it runs on a pool thread. Its int result is
            // ignored, and IsListening becomes true whatever the call returned.
            await Task.Run<int>(() => ClientManagerImport.StartServiceEx());
            this.IsListening = true;
        }
        public async Task StopListenAsync()
        {
            if (!this.IsListening)
            {
                return;
            }
            await Task.Run<int>(() => ClientManagerImport.StopServiceEx());
            this.IsListening = false;
        }
        /// <summary>
        /// The clones are built into a List inside the lock, so the caller gets a snapshot that
        /// later Add or Remove calls cannot change.
        /// </summary>
        public IEnumerable<Client> GetClientClones()
        {
            IEnumerable<Client> result;
            lock (this._clients)
            {
                result = (from p in this._clients
                          select p.Clone()).ToList<Client>();
            }
            return result;
        }
        /// <summary>
        /// Returns null when no stored client has this ClientType. Otherwise it returns a clone, so
        /// changes by the caller have no effect until passed back through UpdateClientAsync.
        /// </summary>
        public Client GetClientClone(string clientType)
        {
            Client client = null;
            lock (this._clients)
            {
                client = (from p in this._clients
                          where p.ClientType == clientType
                          select p).FirstOrDefault<Client>();
            }
            if (client == null)
            {
                return null;
            }
            return client.Clone();
        }
        /// <summary>
        /// Applies the caller's edited copy to the stored client with the same ClientType, and
        /// silently ignores unknown types. Credentials and the auto-login flag are pushed to the
        /// native SDK first. Then every field of the incoming client is copied over the stored one.
        /// ClientChanged fires only if the credentials or the auto-login flag differed.
        /// </summary>
        public async Task UpdateClientAsync(Client client, int changeCode)
        {
            string clientType = client.ClientType;
            Client localClient;
            lock (this._clients)
            {
                localClient = (from p in this._clients
                               where p.ClientType == clientType
                               select p).FirstOrDefault<Client>();
            }
            if (localClient == null)
            {
                return;
            }
            bool isChanged = false;
            if (localClient.Account != client.Account || localClient.Password != client.Password)
            {
                // A blank account or an empty password clears both. For example, account "bob"
                // with an empty password is stored natively as "" and "", and the incoming client
                // is blanked to match before CopyTo.
                if (string.IsNullOrWhiteSpace(client.Account) || string.IsNullOrEmpty(client.Password))
                {
                    await this.SetClientAuthenticationAsync("", "", clientType);
                    client.Account = "";
                    client.Password = "";
                }
                else
                {
                    // The account is trimmed both for the native call and on the incoming object,
                    // so " bob " is stored as "bob". The password is kept exactly as typed.
                    await this.SetClientAuthenticationAsync(client.Account.Trim(), client.Password, clientType);
                    client.Account = client.Account.Trim();
                    client.Password = client.Password;
                }
                isChanged = true;
            }
            if (localClient.IsAutoLogin != client.IsAutoLogin)
            {
                if (client.IsAutoLogin)
                {
                    await ClientManagerService.AddToAutoLoginListAsync(clientType);
                }
                else
                {
                    await ClientManagerService.RemoveFromAutoLoginListAsync(clientType);
                }
                client.IsAutoLogin = client.IsAutoLogin;
                isChanged = true;
            }
            // CopyTo runs even when nothing tracked changed, so other edited fields still reach
            // the stored client, but without an event.
            client.CopyTo(localClient);
            if (isChanged)
            {
                this.RaiseClientChanged(localClient, ClientChangeTypes.Updated, changeCode);
            }
        }
        /// <summary>
        /// Works out the InstallationState in place on the given client and raises no event itself.
        /// A client that is currently Downloading is left untouched, so a running download is not
        /// overwritten.
        /// </summary>
        public async Task CheckInstallationState(Client client)
        {
            if (client.InstallationState != ClientInstallationStates.Downloading)
            {
                string setupFilePath = this.GetClientSetupFilePath(client);
                try
                {
                    // Opening an existing setup file for write access throws an IOException if
                    // another process, such as a running installer, still holds it. That case is
                    // read as Installing.
                    await Task.Run(delegate
                    {
                        if (File.Exists(setupFilePath))
                        {
                            using (FileStream stream = new FileStream(setupFilePath, FileMode.Open, FileAccess.Write))
                            {
                            }
                        }
                    });
                }
                catch (IOException)
                {
                    // The result here is a guess from the file lock alone, and the registry
                    // detection below is skipped.
                    client.InstallationState = ClientInstallationStates.Installing;
                    return;
                }
                catch (Exception e)
                {
                    client.InstallationState = ClientInstallationStates.NotInstalled;
                    UtilityHelper.PrintLog(string.Format("[ClientManagerService] CheckInstallationState failed.\r\n{0}", e), null, true);
                    return;
                }
                // Registry detection decides Installed. Otherwise a setup file already present
                // whose MD5 matches gives Downloaded, and anything else stays NotInstalled.
                bool isInstalled = await this.DetectClientAsync(client);
                client.InstallationState = (isInstalled ? ClientInstallationStates.Installed : ClientInstallationStates.NotInstalled);
                if (client.InstallationState != ClientInstallationStates.Installed)
                {
                    bool isDownloaded = await this.CheckIsDownloaded(client, true);
                    if (isDownloaded)
                    {
                        client.InstallationState = ClientInstallationStates.Downloaded;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when the setup file exists and, if checkMD5 is set, its hash matches
        /// SetupFileMD5. An empty expected hash accepts any file.
        /// </summary>
        public async Task<bool> CheckIsDownloaded(Client client, bool checkMD5)
        {
            string md5 = string.Empty;
            try
            {
                string savePath = this.GetClientSetupFilePath(client);
                bool isExist = await Task.Run<bool>(() => File.Exists(savePath));
                if (!isExist)
                {
                    return false;
                }
                if (!checkMD5)
                {
                    return true;
                }
                md5 = await this.GetMD5HashFromFileAsync(savePath);
            }
            catch (IOException ex2)
            {
                UtilityHelper.PrintLog(string.Format("GetMD5HashFromFileAsync failed: {0}", ex2), null, true);
                // An IOException while hashing counts as downloaded, so a file locked by another
                // process is not treated as missing. Any other failure counts as not downloaded.
                return true;
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("GetMD5HashFromFileAsync failed: {0}", e), null, true);
                return false;
            }
            // GetMD5HashFromFileAsync produces lowercase hex, so the case-insensitive compare also
            // accepts an expected hash written in uppercase.
            return string.IsNullOrEmpty(client.SetupFileMD5) || string.Equals(client.SetupFileMD5, md5, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Downloads the setup executable into the temp path and returns that path. Progress is
        /// reported on the stored client through ClientChanged after each chunk. It throws for an
        /// unknown client type, or while the stored client is already Downloading or Installing.
        /// Cancellation or any failure during the transfer resets the stored client to NotInstalled
        /// and rethrows.
        /// </summary>
        public async Task<string> DownloadClientAsync(Client client, CancellationToken cancellationToken)
        {
            string clientType = client.ClientType;
            Client localClient;
            lock (this._clients)
            {
                localClient = (from p in this._clients
                               where p.ClientType == clientType
                               select p).FirstOrDefault<Client>();
            }
            if (localClient == null)
            {
                throw new InvalidOperationException(string.Format("DownloadClient, the game client({0}) is not supported", client.Name));
            }
            if (localClient.InstallationState == ClientInstallationStates.Downloading || localClient.InstallationState == ClientInstallationStates.Installing)
            {
                throw new InvalidOperationException(string.Format("DownloadClient, the game client({0}) is downloading or installing", client.Name));
            }
            string saveFilePath = this.GetClientSetupFilePath(client);
            string saveFileTmpPath = saveFilePath + ".tmp";
            // Switches to Downloading right away with a placeholder total of 100. This blocks a
            // second download before the real size is known from the response headers.
            this.StartClientDownloadingProgress(localClient, 100L);
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body streams
                // through the loop below instead of being buffered in memory first.
                HttpResponseMessage downloadResponse = await new HttpClient().GetAsync(client.DownloadUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                using (downloadResponse)
                {
                    downloadResponse.EnsureSuccessStatusCode();
                    HttpContent content = downloadResponse.Content;
                    // A response without Content-Length is rejected, because progress is reported
                    // as bytes received against a known total.
                    if (!content.Headers.ContentLength.HasValue)
                    {
                        throw new Exception(string.Format("DownloadClient get client size failed, url: {0}", client.DownloadUrl));
                    }
                    long clientSize = content.Headers.ContentLength.Value;
                    this.StartClientDownloadingProgress(localClient, clientSize);
                    // Single read buffer, reused for each chunk. Each ReadAsync may return fewer
                    // bytes than its length, and only readLength bytes are written.
                    byte[] readBuffer = new byte[50331648];
                    long downloadedSize = 0L;
                    int readLength = 0;
                    using (Stream stream = await downloadResponse.Content.ReadAsStreamAsync())
                    {
                        // The data goes to a .tmp file first, so the final setup path only ever
                        // holds a complete download. It is renamed once the stream ends.
                        using (FileStream saveStream = new FileStream(saveFileTmpPath, FileMode.Create, FileAccess.Write))
                        {
                            while ((readLength = await stream.ReadAsync(readBuffer, 0, readBuffer.Length, cancellationToken)) > 0)
                            {
                                await saveStream.WriteAsync(readBuffer, 0, readLength);
                                downloadedSize += (long)readLength;
                                this.UpdateClientDownloadingProgress(localClient, downloadedSize);
                            }
                            await Task.Run(delegate
                            {
                                saveStream.Flush();
                                saveStream.Close();
                            });
                        }
                    }
                }
            }
            catch
            {
                this.ResetClientDownloadingProgress(localClient, ClientInstallationStates.NotInstalled);
                throw;
            }
            // Runs only after a successful transfer. Any older setup file is deleted first,
            // because File.Move throws if the target exists.
            await Task.Run(delegate
            {
                if (File.Exists(saveFilePath))
                {
                    File.Delete(saveFilePath);
                }
                File.Move(saveFileTmpPath, saveFilePath);
            });
            this.EndClientDownloadingProgress(localClient);
            return saveFilePath;
        }
        /// <summary>
        /// Deletes the downloaded setup file. A failed delete is only logged. A stored client
        /// marked Downloaded then drops back to NotInstalled and raises an update, while other
        /// states are left alone.
        /// </summary>
        public async Task DeleteClientSetupFile(Client client)
        {
            string filePath = this.GetClientSetupFilePath(client);
            try
            {
                await Task.Run(delegate
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                });
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("[ClientManager] [DeleteClientSetupFile] failed.\r\n{0}", e), null, true);
            }
            Client localClient;
            lock (this._clients)
            {
                localClient = (from p in this._clients
                               where p.ClientType == client.ClientType
                               select p).FirstOrDefault<Client>();
            }
            if (localClient != null && localClient.InstallationState == ClientInstallationStates.Downloaded)
            {
                localClient.InstallationState = ClientInstallationStates.NotInstalled;
                this.RaiseClientChanged(localClient, ClientChangeTypes.Updated);
            }
        }
        /// <summary>
        /// Runs the downloaded setup and then re-detects the client. originalState is read from the
        /// caller's copy before the stored client is switched to Installing. A failure to start the
        /// process rethrows after the state is re-evaluated.
        /// </summary>
        public async Task InstallClientAsync(Client client)
        {
            ClientInstallationStates originalState = client.InstallationState;
            string clientType = client.ClientType;
            string setupFilePath = this.GetClientSetupFilePath(client);
            Client localClient;
            lock (this._clients)
            {
                localClient = (from p in this._clients
                               where p.ClientType == clientType
                               select p).FirstOrDefault<Client>();
            }
            if (localClient == null)
            {
                throw new InvalidOperationException(string.Format("InstallClient, the game client({0}) is not supported", client.Name));
            }
            this.StartClientInstalling(localClient);
            try
            {
                await Task.Run(delegate
                {
                    // Process.Start on the setup path launches the installer. WaitForExit waits at
                    // most 60 seconds, so a longer install is still running when detection below
                    // runs.
                    Process.Start(setupFilePath).WaitForExit(60000);
                });
            }
            catch
            {
                this.ResetClientInstalling(localClient, originalState);
                throw;
            }
            // Detection uses the caller's client, whose registry fields should match the stored
            // one. Both outcome helpers re-run CheckInstallationState on the stored client, so its
            // final state comes from detection and the setup file.
            bool isInstalled = await this.DetectClientAsync(client);
            if (isInstalled)
            {
                this.EndClientInstalling(localClient);
            }
            else
            {
                this.ResetClientInstalling(localClient, originalState);
            }
        }
        /// <summary>
        /// Re-checks every client from a snapshot taken under the lock. An update is raised for
        /// each one whether or not its state changed.
        /// </summary>
        public async Task RefreshAllClientInstallationState()
        {
            Client[] clients;
            lock (this._clients)
            {
                clients = this._clients.ToArray();
            }
            foreach (var client in clients)
            {
                await this.CheckInstallationState(client);
                this.RaiseClientChanged(client, ClientChangeTypes.Updated);
            }
        }
        /// <summary>
        /// Pulls the custom UI config from the remote service and writes it to CustomUI.ini in the
        /// config directory. It only writes when the remote version differs from the one stored in
        /// ClientManagerConfig, or when the file is missing. A failed fetch is logged and changes
        /// nothing, and an empty text or version also skips the write.
        /// </summary>
        private async Task RefreshConfigAsync()
        {
            string uiConfigFilePath = string.Format("{0}\\CustomUI.ini", ConstantResource.ConfigDirectory);
            string uiConfig = string.Empty;
            string uiConfigVersion = string.Empty;
            try
            {
                RemoteConfig remoteConfig = await this._remoteService.GetClientsUIConfigAsync(RemoteClientUIConfigTypes.Password);
                uiConfig = remoteConfig.CustomUI;
                uiConfigVersion = remoteConfig.CustomUIVersion;
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("Download CustomUI failed:{0}", e), null, true);
                return;
            }
            if (!string.IsNullOrEmpty(uiConfig) && !string.IsNullOrEmpty(uiConfigVersion))
            {
                ClientManagerConfig config = await ClientManagerConfig.GetConfigAsync();
                bool isFileExisted = await Task.Run<bool>(() => File.Exists(uiConfigFilePath));
                if (config.CustomUIVersion != uiConfigVersion || !isFileExisted)
                {
                    // The native listener is stopped around the file write and started again after
                    // it. The service is therefore listening after an update even if it was not
                    // listening before.
                    await this.StopListenAsync();
                    await Task.Run(delegate
                    {
                        File.WriteAllText(uiConfigFilePath, uiConfig);
                    });
                    await this.StartListenAsync();
                    // The version is saved only after the file was written, so a failed write
                    // leads to a retry on the next refresh.
                    config.CustomUIVersion = uiConfigVersion;
                    await ClientManagerConfig.UpdateConfigAsync(config);
                }
            }
        }
        /// <summary>
        /// Makes sure the client-manager directory exists before the SDK is initialised with the
        /// password and custom-UI file paths it uses.
        /// </summary>
        private Task InitConfigAsync()
        {
            return Task.Run(delegate
            {
                if (!Directory.Exists(ConstantResource.ClientManagerDirectory))
                {
                    Directory.CreateDirectory(ConstantResource.ClientManagerDirectory);
                }
                string passwordPath = ConstantResource.ClientManagerPasswordPath;
                string customUIPath = ConstantResource.ClientManagerCustomUIPath;
                ClientManagerImport.SdkInitializeEx(passwordPath, customUIPath);
            });
        }
        private Task SetUserAccountAsync(string userAccount)
        {
            return Task.Run<int>(() => ClientManagerImport.SetRGBUserNameEx(userAccount));
        }
        private Task SetClientAuthenticationAsync(string account, string password, string clientType)
        {
            return Task.Run<int>(() => ClientManagerImport.SetLoginInfoEx(account, password, clientType));
        }
        /// <summary>
        /// The native SDK fills caller-provided buffers with a capacity of 255 characters. The int
        /// result of the call is ignored and the buffer contents are returned as they are.
        /// </summary>
        private async Task<ClientManagerService.ClientConfig> GetClientAuthenticationAsync(string clientType)
        {
            StringBuilder accountBuilder = new StringBuilder(255);
            StringBuilder passwordBuilder = new StringBuilder(255);
            await Task.Run<int>(() => ClientManagerImport.SdkGetLoginInfoEx(accountBuilder, passwordBuilder, clientType));
            return new ClientManagerService.ClientConfig
            {
                Account = accountBuilder.ToString(),
                Password = passwordBuilder.ToString()
            };
        }
        /// <summary>
        /// Auto-login is turned on here through the native Del call on the filter list for this
        /// client type.
        /// </summary>
        private static Task AddToAutoLoginListAsync(string clientType)
        {
            return Task.Run<int>(() => ClientManagerImport.DelFilterLoginTypeEx(clientType));
        }
        /// <summary>
        /// Auto-login is turned off here through the native Add call on the filter list for this
        /// client type.
        /// </summary>
        private static Task RemoveFromAutoLoginListAsync(string clientType)
        {
            return Task.Run<int>(() => ClientManagerImport.AddFilterLoginTypeEx(clientType));
        }
        private static Task<bool> GetIsInAutoLoginListAsync(string clientType)
        {
            return Task.Run<bool>(() => ClientManagerImport.GetFilterLoginTypeEx(clientType));
        }
        /// <summary>
        /// Rebuilds the client list from scratch. In manual offline mode, or when the remote type
        /// list fails or is empty, the list comes from the cached LocalClients in
        /// ClientManagerConfig. Otherwise each remote type is fetched and filled in, and the result
        /// replaces the cache. Each added client raises Added.
        /// </summary>
        private async Task InitClientsAsync()
        {
            lock (this._clients)
            {
                this._clients.Clear();
            }
            Version appVersion = Assembly.GetEntryAssembly().GetName().Version;
            UserConfig userConfig = DataRepository.Default["UserConfig"] as UserConfig;
            bool isManualOfflineMode = userConfig != null && userConfig.ManualOfflineMode;
            IEnumerable<string> clientTypes = null;
            if (!isManualOfflineMode)
            {
                try
                {
                    clientTypes = await this._remoteService.GetClientTypesAsync();
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("InitClientsAsync failed: {0}", e), null, true);
                }
            }
            ClientManagerConfig config = await ClientManagerConfig.GetConfigAsync();
            // A remote failure leaves clientTypes null, which falls through to the cache. In that
            // branch the cache is read but not written back.
            if (clientTypes == null || !clientTypes.Any<string>())
            {
                if (config.LocalClients != null)
                {
                    foreach (Client item in config.LocalClients)
                    {
                        await this.CheckInstallationState(item);
                        await this.FillClientConfigAsync(item);
                        this.AddClient(item);
                    }
                }
            }
            else
            {
                foreach (string clientType in clientTypes)
                {
                    Client client = new Client
                    {
                        ClientType = clientType
                    };
                    bool isSucceed = await this.DownloadAndFillClientAsync(client);
                    // Clients needing a newer app version are skipped. For example, an
                    // AdaptiveVersion of 3.2 against app version 3.1 is excluded. A client without
                    // an AdaptiveVersion compares as not greater and is kept.
                    if (isSucceed && !(client.AdaptiveVersion > appVersion))
                    {
                        await this.CheckInstallationState(client);
                        await this.FillClientConfigAsync(client);
                        this.AddClient(client);
                    }
                }
                lock (this._clients)
                {
                    // The cache is saved from the list as built, so types that failed to download
                    // or were skipped for version drop out of it.
                    config.LocalClients = new List<Client>(this._clients);
                }
                await ClientManagerConfig.UpdateConfigAsync(config);
            }
        }
        /// <summary>
        /// Fills a bare Client from the remote details for its type, using the installed UI culture
        /// name. It returns false, and leaves the client partly filled or untouched, when the
        /// request fails or returns null.
        /// </summary>
        private async Task<bool> DownloadAndFillClientAsync(Client client)
        {
            RemoteClient remote;
            try
            {
                remote = await this._remoteService.GetClientAsync(client.ClientType, CultureInfo.InstalledUICulture.ToCultureName());
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("InitClientsAsync failed: {0}", e), null, true);
                return false;
            }
            if (remote == null)
            {
                return false;
            }
            client.DownloadUrl = remote.DownUrl;
            client.LoginPageUrl = remote.OfficialUrl;
            client.SetupFileMD5 = remote.MD5;
            client.Name = remote.DisplayName;
            // ClientType is replaced by the remote Distributor value, so later lookups use the key
            // the server reports, not the one that was requested.
            client.ClientType = remote.Distributor;
            client.Registry32 = remote.Registry32;
            client.Registry64 = remote.Registry64;
            client.DetectAdditionalPath = remote.AdditionalPath;
            client.DetectMode = (DetectModes)remote.DetectMode;
            client.ClientGroup = remote.ClientGroup;
            client.Location = remote.Location;
            Version convertedVersion;
            // An AdaptiveVersion that cannot be parsed is left unset, which makes the version
            // filter in InitClientsAsync let the client through.
            if (Version.TryParse(remote.SupportKelVersion, out convertedVersion))
            {
                client.AdaptiveVersion = convertedVersion;
            }
            // Icon URLs are recorded under the possibly rewritten ClientType, matching the key
            // that LoadAllClientIconAsync looks up.
            if (!this._clientIconUrls.ContainsKey(client.ClientType) && !string.IsNullOrEmpty(remote.ClientIcon))
            {
                this._clientIconUrls.Add(client.ClientType, remote.ClientIcon);
            }
            return true;
        }
        /// <summary>
        /// Runs the blocking registry and file checks on a pool thread. Any exception, such as
        /// denied registry access, is logged and counts as not installed.
        /// </summary>
        private async Task<bool> DetectClientAsync(Client client)
        {
            bool result;
            try
            {
                bool isInstalled = await Task.Run<bool>(() => this.DetectClient(client));
                result = isInstalled;
            }
            catch (Exception e)
            {
                UtilityHelper.PrintLog(string.Format("DetectClientAsync error: {0}", e), null, true);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Returns whether the client is installed according to its registry spec and DetectMode. A
        /// missing spec, a spec that does not parse, an unknown root name or a missing subkey all
        /// give false. On a 64-bit OS the key is opened in the 32-bit registry view. Otherwise the
        /// default view is used.
        /// </summary>
        private bool DetectClient(Client client)
        {
            string pathOrValue;
            RegistryView view;
            if (Environment.Is64BitOperatingSystem)
            {
                if (string.IsNullOrEmpty(client.Registry32))
                {
                    return false;
                }
                pathOrValue = client.Registry32;
                view = RegistryView.Registry32;
            }
            else
            {
                if (string.IsNullOrEmpty(client.Registry32))
                {
                    return false;
                }
                pathOrValue = client.Registry32;
                view = RegistryView.Default;
            }
            Match match = this._registryRegex.Match(pathOrValue);
            if (!match.Success)
            {
                return false;
            }
            // The root name is matched lowercased, so "HKEY_LOCAL_MACHINE" and
            // "hkey_local_machine" both work. Short forms such as "HKLM" go to the default branch
            // and give false.
            string rootKeyString = match.Groups["root"].Value.ToLower();
            string subKey = match.Groups["sub"].Value;
            RegistryHive rootKey;
            switch (rootKeyString)
            {
                case "hkey_classes_root":
                    rootKey = RegistryHive.ClassesRoot;
                    break;
                case "hkey_current_config":
                    rootKey = RegistryHive.CurrentConfig;
                    break;
                case "hkey_current_user":
                    rootKey = RegistryHive.CurrentUser;
                    break;
                case "hkey_dyn_data":
                    rootKey = RegistryHive.DynData;
                    break;
                case "hkey_local_machine":
                    rootKey = RegistryHive.LocalMachine;
                    break;
                case "hkey_performance_data":
                    rootKey = RegistryHive.PerformanceData;
                    break;
                case "hkey_users":
                    rootKey = RegistryHive.Users;
                    break;
                default:
                    return false;
            }
            bool result;
            using (RegistryKey local = RegistryKey.OpenBaseKey(rootKey, view))
            {
                using (RegistryKey sub = local.OpenSubKey(subKey))
                {
                    if (sub == null)
                    {
                        result = false;
                    }
                    else
                    {
                        switch (client.DetectMode)
                        {
                            // With no >valueName, the existing subkey alone means installed. With
                            // a valueName but no =value, the value must exist. With both, the
                            // stored value's text must equal the expected value, ignoring case.
                            // For example, "...>Installed=1" matches a DWORD 1, because its
                            // ToString is "1".
                            case DetectModes.OnlyRegistry:
                                {
                                    if (!match.Groups["valueName"].Success)
                                    {
                                        result = true;
                                        return result;
                                    }
                                    if (!match.Groups["value"].Success)
                                    {
                                        result = (sub.GetValue(match.Groups["valueName"].Value) != null);
                                        return result;
                                    }
                                    object registryValue = sub.GetValue(match.Groups["valueName"].Value);
                                    if (registryValue == null)
                                    {
                                        result = false;
                                        return result;
                                    }
                                    result = (registryValue.ToString().ToLower() == match.Groups["value"].Value.ToLower());
                                    return result;
                                }
                            // The named value must be a string holding a path.
                            // DetectAdditionalPath is then appended to it. For example, a value of
                            // "C:\Games\X" with additional path "bin\game.exe" checks whether
                            // "C:\Games\X\bin\game.exe" exists.
                            case DetectModes.FileExist:
                                {
                                    if (!match.Groups["valueName"].Success)
                                    {
                                        result = false;
                                        return result;
                                    }
                                    string valueString = sub.GetValue(match.Groups["valueName"].Value) as string;
                                    if (valueString == null)
                                    {
                                        result = false;
                                        return result;
                                    }
                                    if (!string.IsNullOrEmpty(client.DetectAdditionalPath))
                                    {
                                        valueString = Path.Combine(valueString, client.DetectAdditionalPath);
                                    }
                                    result = File.Exists(valueString);
                                    return result;
                                }
                        }
                        // Any other DetectMode counts as not installed.
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Loads icons in two passes over a snapshot of the list. The first pass shows any cached
        /// PNG quickly. The second downloads the remote icon, overwrites the cache and replaces the
        /// shown icon. Each pass raises an update per client. Errors are logged, or ignored for
        /// HTTP failures, and never stop the loop.
        /// </summary>
        private async Task LoadAllClientIconAsync()
        {
            Client[] clients;
            lock (this._clients)
            {
                clients = this._clients.ToArray();
            }
            Client[] array = clients;
            for (int i = 0; i < array.Length; i++)
            {
                Client client = array[i];
                try
                {
                    // A missing cached file gives a null icon, and the client is still updated and
                    // raised with that null.
                    BitmapImage icon = await this.LoadLocalClientIconAsync(client.ClientType);
                    client.Icon = icon;
                    this.RaiseClientChanged(client, ClientChangeTypes.Updated);
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("LoadLocalClientIconAsync error: {0}", e), null, true);
                }
            }
            array = clients;
            for (int i = 0; i < array.Length; i++)
            {
                Client client = array[i];
                string clientType = client.ClientType;
                string url = string.Empty;
                // Clients without a recorded URL, such as those loaded from the offline cache,
                // keep whatever the first pass gave them.
                if (this._clientIconUrls.ContainsKey(clientType))
                {
                    url = this._clientIconUrls[clientType];
                }
                BitmapImage icon = null;
                try
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        BitmapImage icon2 = await this.DownloadClientIconAsync(url);
                        icon = icon2;
                    }
                }
                catch (HttpRequestException)
                {
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("DownloadAllClientIcon error: {0}", e), null, true);
                }
                try
                {
                    if (icon != null)
                    {
                        // A failed save is only logged, and the downloaded icon is still applied
                        // to the client below.
                        await this.SaveClientIconAsync(icon, clientType);
                    }
                }
                catch (Exception e)
                {
                    UtilityHelper.PrintLog(string.Format("SaveClientIconAsync error: {0}", e), null, true);
                }
                if (icon != null)
                {
                    client.Icon = icon;
                    this.RaiseClientChanged(client, ClientChangeTypes.Updated);
                }
                icon = null;
            }
        }
        /// <summary>
        /// Reads the cached PNG for a client type, or returns null when there is none. The stream
        /// is disposed in the finally block. This is possible because CreateIconAsync decodes the
        /// whole image before returning.
        /// </summary>
        private async Task<BitmapImage> LoadLocalClientIconAsync(string clientType)
        {
            BitmapImage icon;
            string path = await this.GetClientIconPath(clientType);
            bool isFileExisted = await Task.Run<bool>(() => File.Exists(path));
            if (!isFileExisted)
            {
                icon = null;
            }
            else
            {
                FileStream fs = null;
                icon = null;
                try
                {
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    BitmapImage icon2 = await this.CreateIconAsync(fs);
                    icon = icon2;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }
            return icon;
        }
        /// <summary>
        /// Re-encodes the icon as PNG and overwrites the cache file, so the next startup's first
        /// pass shows it.
        /// </summary>
        private async Task SaveClientIconAsync(BitmapImage icon, string clientType)
        {
            string path = await this.GetClientIconPath(clientType);
            await Task.Run(delegate
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(icon));
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    encoder.Save(fs);
                }
            });
        }
        /// <summary>
        /// Fetches the icon bytes into memory first, so the image is decoded from a seekable stream
        /// that lives until decoding ends. A non-success status throws HttpRequestException, which
        /// the caller ignores.
        /// </summary>
        private async Task<BitmapImage> DownloadClientIconAsync(string url)
        {
            BitmapImage result = null;
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(url);
                response.EnsureSuccessStatusCode();
                using (MemoryStream mStream = new MemoryStream())
                {
                    await response.Content.CopyToAsync(mStream);
                    mStream.Seek(0L, SeekOrigin.Begin);
                    BitmapImage icon = await this.CreateIconAsync(mStream);
                    result = icon;
                }
            }
            return result;
        }
        /// <summary>
        /// Ensures the icon directory exists on every call and returns the path of the PNG named
        /// after the client type.
        /// </summary>
        private async Task<string> GetClientIconPath(string clientType)
        {
            string directory = ConstantResource.ClientManagerClientIconDirecdtory;
            await Task.Run(delegate
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            });
            return Path.Combine(directory, string.Format("{0}.png", clientType));
        }
        /// <summary>
        /// With OnLoad caching, the whole stream is read during EndInit, so the caller may close
        /// the stream afterwards. Freeze makes the image usable from the UI thread even though it
        /// was built on a pool thread.
        /// </summary>
        private async Task<BitmapImage> CreateIconAsync(Stream stream)
        {
            return await Task.Run<BitmapImage>(delegate
            {
                BitmapImage iconImage = new BitmapImage();
                iconImage.BeginInit();
                iconImage.StreamSource = stream;
                iconImage.CacheOption = BitmapCacheOption.OnLoad;
                iconImage.CreateOptions = BitmapCreateOptions.None;
                iconImage.EndInit();
                iconImage.Freeze();
                return iconImage;
            });
        }
        /// <summary>
        /// Copies the native SDK's stored credentials and auto-login state into the client. It runs
        /// before AddClient, so the Added event already carries them.
        /// </summary>
        private async Task FillClientConfigAsync(Client client)
        {
            ClientManagerService.ClientConfig cfg = await this.GetClientAuthenticationAsync(client.ClientType);
            bool isInAutoLoginList = await ClientManagerService.GetIsInAutoLoginListAsync(client.ClientType);
            client.Account = cfg.Account;
            client.Password = cfg.Password;
            client.IsAutoLogin = isInAutoLoginList;
        }
        /// <summary>
        /// Marks the start of a download with zero bytes received and the given total, so progress
        /// handlers can compute DownloadedSize against DownloadTotalSize.
        /// </summary>
        private void StartClientDownloadingProgress(Client client, long totalSize)
        {
            client.InstallationState = ClientInstallationStates.Downloading;
            client.DownloadedSize = 0L;
            client.DownloadTotalSize = totalSize;
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        private void UpdateClientDownloadingProgress(Client client, long downloadedSize)
        {
            client.DownloadedSize = downloadedSize;
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        /// <summary>
        /// Sets the received size to the total, so a progress display ends at full even if the last
        /// chunk event was missed.
        /// </summary>
        private void EndClientDownloadingProgress(Client client)
        {
            client.DownloadedSize = client.DownloadTotalSize;
            client.InstallationState = ClientInstallationStates.Downloaded;
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        /// <summary>
        /// Clears both sizes so no stale progress remains after a failed download.
        /// </summary>
        private void ResetClientDownloadingProgress(Client client, ClientInstallationStates installationState)
        {
            client.DownloadedSize = 0L;
            client.DownloadTotalSize = 0L;
            client.InstallationState = installationState;
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        private void StartClientInstalling(Client client)
        {
            client.InstallationState = ClientInstallationStates.Installing;
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        /// <summary>
        /// Declared async void, so callers continue without waiting for the re-check. Exceptions
        /// thrown after its first await are not seen by the caller.
        /// </summary>
        private async void EndClientInstalling(Client client)
        {
            client.DownloadedSize = 0L;
            client.DownloadTotalSize = 0L;
            await this.CheckInstallationState(client);
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        /// <summary>
        /// The installationState argument is not read. The state comes from CheckInstallationState,
        /// as in EndClientInstalling.
        /// </summary>
        private async void ResetClientInstalling(Client client, ClientInstallationStates installationState)
        {
            client.DownloadedSize = 0L;
            client.DownloadTotalSize = 0L;
            await this.CheckInstallationState(client);
            this.RaiseClientChanged(client, ClientChangeTypes.Updated);
        }
        /// <summary>
        /// The setup file goes into the user's temp directory, named from the ClientType. Download,
        /// delete, install and status checks all build this same path from a client.
        /// </summary>
        private string GetClientSetupFilePath(Client client)
        {
            string name = string.Format("IxtelinCortex_ClientManager_{0}_Setup.exe", client.ClientType);
            string tempPath = Path.GetTempPath();
            return Path.Combine(tempPath, name);
        }
        /// <summary>
        /// The event is raised outside the lock, so handlers can call back into GetClientClones
        /// without blocking on it.
        /// </summary>
        private void AddClient(Client client)
        {
            lock (this._clients)
            {
                this._clients.Add(client);
            }
            this.RaiseClientChanged(client, ClientChangeTypes.Added);
        }
        private void RemoveClient(Client client)
        {
            lock (this._clients)
            {
                this._clients.Remove(client);
            }
            this.RaiseClientChanged(client, ClientChangeTypes.Removed);
        }
        /// <summary>
        /// Hashes the file with MD5 on a pool thread and returns lowercase hex, two digits per
        /// byte. For example, the bytes 0x0A and 0xFF give "0aff". Any failure is rethrown as a
        /// plain Exception that keeps only the original message.
        /// </summary>
        private async Task<string> GetMD5HashFromFileAsync(string fileName)
        {
            StringBuilder sb;
            try
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = null;
                await Task.Run(delegate
                {
                    // The MD5 instance and the file stream are both disposed inside the worker,
                    // and the file is opened with FileMode.Open, so a missing file throws instead
                    // of being created.
                    using (md5)
                    using (FileStream file = new FileStream(fileName, FileMode.Open))
                    {
                        retVal = md5.ComputeHash(file);
                    }
                });
                if (retVal == null)
                {
                    return string.Empty;
                }
                sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFile() fail:" + ex.Message);
            }
            return sb.ToString();
        }
    }
}
