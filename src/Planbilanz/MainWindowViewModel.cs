/*
 * Backs the main window. It holds the connection settings, connects to the service through a
 * ChannelExecutor and loads the Bilanz and GuV Kostenart lists, the Kostenstellen and the
 * selectable plan and forecast bases. It then runs a bilanz creator for the chosen basis. A
 * successful OnConnect must come first, because it creates channelExecutor, mainSettings and the
 * lists that the mapping and creation commands read. BlockUI, ConnectionStatus and CreationStatus
 * are the shared state the view binds to, and OnPropertyChanged writes the two main-setting
 * selections back into mainSettings once loading has finished.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Eco.BusinessObjects.Business;
using Eco.BusinessObjects.Business.Kostenart;
using Eco.BusinessObjects.Business.Kostenstelle;
using Eco.BusinessObjects.Common;
using Eco.BusinessObjects.Controlling.Bilanz.Bilanzposition;
using Eco.BusinessObjects.Controlling.Finanzcontrolling;
using Eco.Shared.Functions.ControllingFunctions;
using Planbilanz.ErrorList;
using Planbilanz.Mappings;
using Planbilanz.Presentation;
using Planbilanz.Properties;

#endregion

namespace Planbilanz
{
  /// <summary>
  /// Implements IShowWindowDataContext so the view can supply the ShowDialog callback that opens
  /// the identity, mappings and error dialogs.
  /// </summary>
  internal sealed class MainWindowViewModel : INotifyPropertyChanged, IShowWindowDataContext
  {
    #region Fields

    /// <summary>
    /// Replaced by each connect attempt and passed on to MappingsManager and the bilanz creators.
    /// It is null until OnConnect first runs.
    /// </summary>
    private ChannelExecutor channelExecutor;
    private bool blockUI;
    private string serviceUrl;
    private string spnIdentity;
    private string upnIdentity;
    private int systemYear;
    private Status connectionStatus;
    /// <summary>
    /// Rebuilt in LoadMainSettings. While it is null or loading, OnPropertyChanged skips the
    /// write-back of the selected Ids.
    /// </summary>
    private MainSettings mainSettings;
    private KostenartListDto mainSettingKostenartWithoutMapping;
    private KostenstelleListDto mainSettingKostenstelleSums;
    private IEnumerable<KostenartListDto> kostenartsGuV;
    private IEnumerable<KostenartListDto> kostenartsBilanz;
    private IEnumerable<KostenstelleListDto> kostenstelles;
    private IEnumerable<BasisDto> basisItems;
    private BasisDto selectedBasisItem;
    private Status creationStatus;
    private ProgressbarModel progressbarModel;
    /// <summary>
    /// Supplied by the view. It receives a dialog view model and returns that dialog's result.
    /// </summary>
    private Func<object, bool?> showDialog;

    #endregion

    #region Ctors

    /// <summary>
    /// Starts from the persisted user settings and falls back to the other client's config files
    /// only when no service URL was saved.
    /// </summary>
    public MainWindowViewModel()
    {
      ServiceUrl = Settings.Default.ServiceUrl;
      SpnIdentity = Settings.Default.SpnIdentity;
      UpnIdentity = Settings.Default.UpnIdentity;
      if (string.IsNullOrEmpty(ServiceUrl))
        OnImportConnectionDataFromEco(null);

      // Both connection-setting commands report themselves disabled while ConnectionStatus is
      // Running, that is, during a connect attempt.
      IdentitySettingsCommand = new RelayCommand(OnIdentitySettings, p => ConnectionStatus != Status.Running);
      ImportConnectionDataFromEcoCommand = new RelayCommand(OnImportConnectionDataFromEco, p => ConnectionStatus != Status.Running);
      ConnectCommand = new RelayCommand(OnConnect);
      ManageMappingsCommand = new RelayCommand(OnManageMappings);
      // Creation needs a basis. LoadBasisItems selects the first one after a successful connect.
      CreatePlanbilanzbuchungenCommand = new RelayCommand(OnCreatePlanbilanzbuchungen, p => SelectedBasisItem != null);

      ProgressbarModel = new ProgressbarModel();
    }

    #endregion

    #region ServiceUrl Property

    public string ServiceUrl
    {
      get => serviceUrl;
      set
      {
        // Ordinal equality, where null equals null, suppresses a notification when the same text
        // is assigned again.
        if (string.Equals(serviceUrl, value, StringComparison.Ordinal)) return;
        serviceUrl = value;
        OnPropertyChanged(nameof(ServiceUrl));
      }
    }

    #endregion

    #region SpnIdentity Property

    public string SpnIdentity
    {
      get => spnIdentity;
      set
      {
        if (string.Equals(spnIdentity, value, StringComparison.Ordinal)) return;
        spnIdentity = value;
        OnPropertyChanged(nameof(SpnIdentity));
      }
    }

    #endregion

    #region UpnIdentity Property

    public string UpnIdentity
    {
      get => upnIdentity;
      set
      {
        if (string.Equals(upnIdentity, value, StringComparison.Ordinal)) return;
        upnIdentity = value;
        OnPropertyChanged(nameof(UpnIdentity));
      }
    }

    #endregion

    #region IdentitySettingsCommand

    public ICommand IdentitySettingsCommand { get; }

    /// <summary>
    /// Only a result of true applies changes, so a cancelled dialog leaves both identities as they
    /// were. Both identities are cleared first, so afterwards at most one is set, and the SPN wins
    /// when the dialog reports both.
    /// </summary>
    private void OnIdentitySettings(object parameter)
    {
      var identitySettings = new IdentitySettings(SpnIdentity, UpnIdentity);
      var result = ShowDialog(identitySettings);
      if (result == true)
      {
        SpnIdentity = null;
        UpnIdentity = null;
        if (identitySettings.HasSpnIdentity)
        {
          SpnIdentity = identitySettings.SpnIdentity;
        }
        else if (identitySettings.HasUpnIdentity)
        {
          UpnIdentity = identitySettings.UpnIdentity;
        }
      }
    }

    #endregion

    #region ImportConnectionDataFromEcoCommand

    public ICommand ImportConnectionDataFromEcoCommand { get; }

    private void OnImportConnectionDataFromEco(object parameter)
    {
      GetConnectionDataFromEco(out var url, out var spnIdentity, out var upnIdentity);
      ServiceUrl = url;
      SpnIdentity = spnIdentity;
      UpnIdentity = upnIdentity;
    }

    private static void GetConnectionDataFromEco(out string url, out string spnIdentity, out string upnIdentity)
    {
      var assemblyVersion = typeof(KostenartDto).Assembly.GetName().Version;
      var userConfigFileName = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\TMG_Systemhaus_GmbH\eCo.exe_StrongName_zkv2ipwujfgtsh0oeicsra5jzmorvyap\{assemblyVersion.Major}.{assemblyVersion.Minor}.0.0\user.config";
      var eCoConfigFileName = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\eCo\Client\eCo.exe.config";

      string urlValue = null;
      string spnValue = null;
      string upnValue = null;

      ReadConfig(eCoConfigFileName, xpath =>
      {
        // The URL from the installed config is only a default, and the user config below may
        // replace it.
        urlValue = xpath("/configuration/userSettings/Eco.Client.Properties.Settings/setting[@name='URL']/value/text()");
        spnValue = xpath("/configuration/applicationSettings/Eco.Client.Properties.Settings/setting[@name='SpnIdentity']/value/text()");
        upnValue = xpath("/configuration/applicationSettings/Eco.Client.Properties.Settings/setting[@name='UpnIdentity']/value/text()");
      });

      ReadConfig(userConfigFileName, xpath =>
      {
        var userUrlValue = xpath("/configuration/userSettings/Eco.Client.Properties.Settings/setting[@name='URL']/value/text()");
        // Only a non-empty user URL overrides. SPN and UPN come from the installed config alone.
        if (userUrlValue != null) urlValue = userUrlValue;
      });

      // Loads the XML and passes the callback a lookup that returns the first matching node's
      // value, or null when there is no match or the value is empty. The callback runs while the
      // file stream is still open.
      void ReadConfig(string path, Action<Func<string, string>> action)
      {
        if (File.Exists(path))
        {
          using (var fileStream = File.OpenRead(path))
          {
            var doc = new XmlDocument();
            doc.Load(fileStream);
            action(xpath =>
            {
              var node = doc.SelectSingleNode(xpath);
              if (string.IsNullOrEmpty(node?.Value)) return null;
              return node.Value;
            });
          }
        }
      }

      // A local function declaration is not a step in the sequence, so these assignments run after
      // both reads above.
      url = urlValue;
      spnIdentity = spnValue;
      upnIdentity = upnValue;
    }

    #endregion

    #region SystemYear

    /// <summary>
    /// Set from the server settings during connect. LoadBasisItems derives all basis years from it.
    /// </summary>
    public int SystemYear
    {
      get => systemYear;
      private set
      {
        if (systemYear == value) return;
        systemYear = value;
        OnPropertyChanged(nameof(SystemYear));
      }
    }

    #endregion

    #region ConnectCommand

    public ICommand ConnectCommand { get; }

    /// <summary>
    /// As an async void handler it must handle its own exceptions. Each catch shows a message and
    /// returns before the settings are saved, so only a fully successful connect persists the URL
    /// and identities. The finally block still runs on those returns: it resets the progress bar
    /// and makes WPF requery CanExecute, so the commands gated on ConnectionStatus update.
    /// </summary>
    private async void OnConnect(object parameter)
    {
      BlockUI = true;
      ConnectionStatus = Status.Running;
      try
      {
        ProgressbarModel.Waiting();
        // A fresh executor per attempt means changed URL or identities take effect for later
        // mapping and creation calls.
        channelExecutor = new ChannelExecutor(ServiceUrl, SpnIdentity, UpnIdentity);
        SystemYear = (await channelExecutor.GetSettingsAsync()).SystemYear;
        var kostenartPreviewList = await channelExecutor.GetKostenartPreviewListAsync(false);
        var baseObjects = await channelExecutor.GetBaseObjectsAsync();
        // The order matters: LoadMainSettings searches KostenartsBilanz, which is filled here, and
        // LoadBasisItems needs the SystemYear set above.
        LoadKostenarts(kostenartPreviewList, baseObjects);
        LoadMainSettings(baseObjects);
        LoadBasisItems();
        ConnectionStatus = Status.OK;
      }
      catch (CommunicationException ex)
      {
        ConnectionStatus = Status.Error;
        MessageBox.Show("Die Verbindung zum eCo-Server konnte nicht hergestellt werden." + Environment.NewLine + ex.Message,
            "Fehler beim Herstellen der Verbindung", MessageBoxButton.OK, MessageBoxImage.Error);
        BlockUI = false;
        return;
      }
      catch (TimeoutException)
      {
        ConnectionStatus = Status.Error;
        MessageBox.Show("Der eCo-Server antwortet nicht. Möglicherweise ist die angegebene Adresse falsch oder der Server nicht gestartet.",
            "Fehler beim Herstellen der Verbindung", MessageBoxButton.OK, MessageBoxImage.Error);
        BlockUI = false;
        return;
      }
      catch (Exception ex)
      {
        ConnectionStatus = Status.Error;
        MessageBox.Show(ex.Message, "Fehler beim Herstellen der Verbindung", MessageBoxButton.OK, MessageBoxImage.Error);
        BlockUI = false;
        return;
      }
      finally
      {
        ProgressbarModel.Reset();
        CommandManager.InvalidateRequerySuggested();
      }

      Settings.Default.ServiceUrl = ServiceUrl;
      Settings.Default.SpnIdentity = SpnIdentity;
      Settings.Default.UpnIdentity = UpnIdentity;
      Settings.Default.Save();

      BlockUI = false;
    }

    #endregion

    #region ConnectionStatus

    /// <summary>
    /// SettingsChangeAllowed depends on this value, so its change is announced as well.
    /// </summary>
    public Status ConnectionStatus
    {
      get => connectionStatus;
      private set
      {
        if (connectionStatus == value) return;
        connectionStatus = value;
        OnPropertyChanged(nameof(SettingsChangeAllowed));
        OnPropertyChanged(nameof(ConnectionStatus));
      }
    }

    #endregion

    #region ConnectionAllowed

    public bool ConnectionAllowed => !BlockUI;

    #endregion

    #region MainSettingKostenartWithoutMapping

    public KostenartListDto MainSettingKostenartWithoutMapping
    {
      get => mainSettingKostenartWithoutMapping;
      set
      {
        if (Equals(mainSettingKostenartWithoutMapping, value)) return;
        mainSettingKostenartWithoutMapping = value;
        OnPropertyChanged(nameof(MainSettingKostenartWithoutMapping));
      }
    }

    #endregion

    #region MainSettingKostenstelleSums

    public KostenstelleListDto MainSettingKostenstelleSums
    {
      get => mainSettingKostenstelleSums;
      set
      {
        if (Equals(mainSettingKostenstelleSums, value)) return;
        mainSettingKostenstelleSums = value;
        OnPropertyChanged(nameof(MainSettingKostenstelleSums));
      }
    }

    #endregion

    #region KostenartsGuV

    public IEnumerable<KostenartListDto> KostenartsGuV
    {
      get => kostenartsGuV;
      set
      {
        if (Equals(kostenartsGuV, value)) return;
        kostenartsGuV = value;
        OnPropertyChanged(nameof(KostenartsGuV));
      }
    }

    #endregion

    #region KostenartsBilanz

    public IEnumerable<KostenartListDto> KostenartsBilanz
    {
      get => kostenartsBilanz;
      set
      {
        if (Equals(kostenartsBilanz, value)) return;
        kostenartsBilanz = value;
        OnPropertyChanged(nameof(KostenartsBilanz));
      }
    }

    #endregion

    #region Kostenstelles

    public IEnumerable<KostenstelleListDto> Kostenstelles
    {
      get => kostenstelles;
      set
      {
        if (Equals(kostenstelles, value)) return;
        kostenstelles = value;
        OnPropertyChanged(nameof(Kostenstelles));
      }
    }

    #endregion

    #region LoadKostenarts

    /// <summary>
    /// The classification comes from the preview list: Aktiv or Passiv groups go to Bilanz, GuV to
    /// the other list. Other groups, and preview entries that are not KostenartPreviewDto, land in
    /// neither list. The shown objects come from baseObjects, matched by Id and sorted by Nummer;
    /// for example, preview Ids 3 (Aktiv) and 7 (GuV) put base Kostenart 3 into KostenartsBilanz
    /// and 7 into KostenartsGuV.
    /// </summary>
    private void LoadKostenarts(ListDto<KostenartPreviewBaseDto> kostenartPreviewList, BaseObjectsDto baseObjects)
    {
      var bilanzIds = kostenartPreviewList.List.OfType<KostenartPreviewDto>()
          .Where(k => k.Bilanzposition.Gruppe == BilanzpositionListBaseDto.Bilanzgruppe.Aktiv ||
                      k.Bilanzposition.Gruppe == BilanzpositionListBaseDto.Bilanzgruppe.Passiv)
          .Select(k => k.Id).ToHashSet();
      var guvIds = kostenartPreviewList.List.OfType<KostenartPreviewDto>()
          .Where(k => k.Bilanzposition.Gruppe == BilanzpositionListBaseDto.Bilanzgruppe.GuV)
          .Select(k => k.Id).ToHashSet();

      KostenartsBilanz = baseObjects.Kostenarten.OfType<KostenartListDto>().Where(k => bilanzIds.Contains(k.Id))
          .OrderBy(k => k.Nummer).ToArray();
      KostenartsGuV = baseObjects.Kostenarten.OfType<KostenartListDto>().Where(k => guvIds.Contains(k.Id))
          .OrderBy(k => k.Nummer).ToArray();
    }

    #endregion

    #region LoadMainSettings

    /// <summary>
    /// IsLoading stays true while the stored selections are pushed into the bound properties, so
    /// OnPropertyChanged does not write them back. A stored Id with no match becomes null in the UI
    /// and 0 in mainSettings. For the Kostenart, this includes an Id that is not a Bilanz
    /// Kostenart.
    /// </summary>
    private void LoadMainSettings(BaseObjectsDto baseObjects)
    {
      Kostenstelles = baseObjects.Kostenstellen.OfType<KostenstelleListDto>().OrderBy(k => k.Nummer).ToArray();

      mainSettings = new MainSettings(ServiceUrl) { IsLoading = true };

      MainSettingKostenartWithoutMapping = KostenartsBilanz.FirstOrDefault(k => k.Id == mainSettings.KostenartWithoutMappingId);
      MainSettingKostenstelleSums = Kostenstelles.FirstOrDefault(k => k.Id == mainSettings.KostenstelleSumsId);

      if (MainSettingKostenartWithoutMapping == null) mainSettings.KostenartWithoutMappingId = 0;
      if (MainSettingKostenstelleSums == null) mainSettings.KostenstelleSumsId = 0;

      mainSettings.IsLoading = false;
    }

    #endregion

    #region ManageMappingsCommand

    public ICommand ManageMappingsCommand { get; }

    /// <summary>
    /// BlockUI is held only while the mappings load and is released before the dialog opens. The
    /// dialog result is not used.
    /// </summary>
    private void OnManageMappings(object parameter)
    {
      BlockUI = true;
      var mappingsManager = new MappingsManager(channelExecutor, ServiceUrl);
      mappingsManager.LoadMappings(KostenartsGuV, KostenartsBilanz);
      BlockUI = false;
      ShowDialog(mappingsManager);
    }

    #endregion

    #region BasisItems

    public IEnumerable<BasisDto> BasisItems
    {
      get => basisItems;
      set
      {
        if (Equals(basisItems, value)) return;
        basisItems = value;
        OnPropertyChanged(nameof(BasisItems));
      }
    }

    #endregion

    #region SelectedBasisItem

    public BasisDto SelectedBasisItem
    {
      get => selectedBasisItem;
      set
      {
        // Reference comparison, so a different but equal BasisDto still raises notifications.
        if (selectedBasisItem == value) return;
        selectedBasisItem = value;
        OnPropertyChanged(nameof(IsComboboxBasisEnabled));
        OnPropertyChanged(nameof(SelectedBasisItem));
      }
    }

    #endregion

    #region IsComboboxBasisEnabled

    public bool IsComboboxBasisEnabled => SelectedBasisItem != null;

    #endregion

    #region SettingsChangeAllowed

    public bool SettingsChangeAllowed => ConnectionStatus == Status.OK && !BlockUI;

    #endregion

    #region LoadBasisItems

    /// <summary>
    /// The forecast for the system year comes first, followed by plans for the next ten years. For
    /// SystemYear Y this yields Forecast Y, then Plan Y+1 through Plan Y+10, eleven items in total.
    /// </summary>
    private void LoadBasisItems()
    {
      BasisItems = Enumerable.Range(1, 10).Select(i => new BasisDto(BasisDto.BasisType.Plan, SystemYear + i))
          .Prepend(new BasisDto(BasisDto.BasisType.Forecast, SystemYear))
          .ToArray();
      // The forecast is selected by default, which also enables the creation command.
      SelectedBasisItem = BasisItems.First();
    }

    #endregion

    #region CreationStatus

    public Status CreationStatus
    {
      get => creationStatus;
      private set
      {
        if (creationStatus == value) return;
        creationStatus = value;
        OnPropertyChanged(nameof(CreationStatus));
      }
    }

    #endregion

    #region CreatePlanbilanzbuchungenCommand

    public ICommand CreatePlanbilanzbuchungenCommand { get; }

    /// <summary>
    /// Runs the permission check, mapping verification and creation, in that order. Each early exit
    /// calls Abort, which releases the UI and marks creation as failed. A new MappingsManager is
    /// built and loaded here, independent of any mappings dialog opened earlier.
    /// </summary>
    private async void OnCreatePlanbilanzbuchungen(object parameter)
    {
      BlockUI = true;
      ProgressbarModel.Waiting();
      try
      {
        // A Plan basis requires the Plan function and a Forecast basis the Forecast function.
        if (!channelExecutor.CurrentPerson.Satisfies(SelectedBasisItem.Type == BasisDto.BasisType.Plan
            ? FinanzcontrollingFunctions.Plan
            : FinanzcontrollingFunctions.Forecast))
        {
          Abort();
          MessageBox.Show("Sie besitzen keine Berechtigungen, um Buchungen anzulegen.", "Berechtigungsproblem", MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        var mappingsManager = new MappingsManager(channelExecutor, ServiceUrl);
        mappingsManager.LoadMappings(KostenartsGuV, KostenartsBilanz);
        if (!mappingsManager.VerifyMappings(ignoreWarnings: false))
        {
          Abort();
          MessageBox.Show("Bitte überprüfen Sie die Zuordnung der Kostenarten.", "Ungültige Kostenartenzuordnung", MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        BilanzCreator bilanzCreator;
        // Both creators receive the same arguments and differ only in type; any other basis type
        // throws and ends in the catch below.
        switch (SelectedBasisItem.Type)
        {
          case BasisDto.BasisType.Plan:
            bilanzCreator = new PlanbilanzCreator(channelExecutor, SelectedBasisItem.Year, mainSettings, KostenartsBilanz, mappingsManager);
            break;
          case BasisDto.BasisType.Forecast:
            bilanzCreator = new ForecastbilanzCreator(channelExecutor, SelectedBasisItem.Year, mainSettings, KostenartsBilanz, mappingsManager);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        CreationStatus = Status.Running;
        await bilanzCreator.Start(ProgressbarModel);

        // Collected exceptions count as failure and are listed in a dialog instead of being
        // thrown. A null or empty list counts as success.
        if (bilanzCreator.Exceptions != null && bilanzCreator.Exceptions.Count > 0)
        {
          Abort();
          ShowDialog(new ErrorListViewModel(bilanzCreator.Exceptions));
        }
        else
        {
          CreationStatus = Status.OK;
          ProgressbarModel.Finished();
        }
      }
      catch (Exception ex)
      {
        // Reached for exceptions from the checks or from Start. Unlike Abort, it leaves the
        // progress bar in its error state.
        CreationStatus = Status.Error;
        ProgressbarModel.Error();
        MessageBox.Show(ex.Message, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
      }

      // The early returns above reach this point only through Abort, which already cleared
      // BlockUI.
      BlockUI = false;
    }

    #endregion

    #region ProgressbarModel

    public ProgressbarModel ProgressbarModel
    {
      get => progressbarModel;
      set
      {
        if (Equals(progressbarModel, value)) return;
        progressbarModel = value;
        OnPropertyChanged(nameof(ProgressbarModel));
      }
    }

    #endregion

    #region INotifyPropertyChanged Implementation

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Besides raising PropertyChanged, it copies the Id of the two main-setting selections into
    /// mainSettings. It does so only after a connect has created mainSettings and LoadMainSettings
    /// has finished.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
      if (mainSettings != null && !mainSettings.IsLoading)
      {
        if (propertyName == nameof(MainSettingKostenartWithoutMapping))
        {
          mainSettings.KostenartWithoutMappingId = MainSettingKostenartWithoutMapping.Id;
        }
        else if (propertyName == nameof(MainSettingKostenstelleSums))
        {
          mainSettings.KostenstelleSumsId = MainSettingKostenstelleSums.Id;
        }
      }

      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region BlockUI

    /// <summary>
    /// ConnectionAllowed and SettingsChangeAllowed are derived from this flag, so their changes are
    /// announced together with it.
    /// </summary>
    public bool BlockUI
    {
      get => blockUI;
      private set
      {
        if (blockUI == value) return;
        blockUI = value;
        OnPropertyChanged(nameof(ConnectionAllowed));
        OnPropertyChanged(nameof(SettingsChangeAllowed));
        OnPropertyChanged(nameof(BlockUI));
      }
    }

    #endregion

    #region IShowWindowDataContext Implementation

    /// <summary>
    /// The getter is private, so only this class invokes the callback, while the view assigns it.
    /// </summary>
    public Func<object, bool?> ShowDialog
    {
      private get => showDialog;
      set
      {
        if (Equals(showDialog, value)) return;
        showDialog = value;
        OnPropertyChanged(nameof(ShowDialog));
      }
    }

    #endregion

    #region Abort

    /// <summary>
    /// Shared by the early exits of creation: it releases the UI, clears the progress bar and sets
    /// CreationStatus to Error.
    /// </summary>
    private void Abort()
    {
      BlockUI = false;
      ProgressbarModel.Reset();
      CreationStatus = Status.Error;
    }

    #endregion
  }
}
