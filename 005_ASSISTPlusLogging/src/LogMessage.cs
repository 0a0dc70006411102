using System;
using System.Threading.Tasks;
using ASSIST_Plus.Utility.Attribute;

namespace ASSIST_Plus.Logging
{
    /// <summary>
    /// Enum für die Nachrichten, die im Log gespeichert werden sollen.
    /// </summary>
    public enum LogMessage
    {
        /// <summary>
        /// Debug-Complete
        /// </summary>
        [String("{0}")]
        DEBUG_Complete,
        /// <summary>
        /// Anzeige des aktuellen Ausführverzeichnis.
        /// </summary>
        [String("Aktuelles Ausführverzeichnis {0}")]
        STARTUP_CurrentWorkingDirectory,
        /// <summary>
        /// Ausführverzeichnis geändert.
        /// </summary>
        [String("Ausführverzeichnis geändert: {0}")]
        STARTUP_WorkingDirectoryChanged,
        /// <summary>
        /// Parameter wurden übergeben.
        /// </summary>
        [String("Parameter wurden übergeben: {0}")]
        STARTUP_Parameter,
        /// <summary>
        /// Öffnen der Startup-Datei.
        /// </summary>
        [String("Startup .iaa file wird eingelesen")]
        STARTUP_OpenIaaFile,
        /// <summary>
        ///     Setzen der Globals auf die im .iaa-File angegeben werden.
        /// </summary>
        [String("Globals wird anhand von .iaa file gesetzt")]
        STARTUP_LoadIaaFile,
        /// <summary>
        /// Task für eine Aktualisierung der Anzeige ist fehlgeschlagen.
        /// </summary>
        [String("Aktualisierung der Anzeige. TaskCancelationException aufgetreten.")]
        COMMON_ContentControlLoaded_TaskFailed,
        /// <summary>
        /// Fehler ist aufgetreten.
        /// </summary>
        [String("Es ist ein Fehler aufgetreten")]
        COMMON_Error,
        /// <summary>
        /// Fehlermeldung wird dem Benutzer angezeigt.
        /// </summary>
        [String("Fehlermeldung '{0}' wird angezeigt.")]
        COMMON_ErrorShown,
        /// <summary>
        /// Fehler bei der Migration des Elements.
        /// </summary>
        [String("Bei der Migration des Elements ist ein Fehler aufgetreten.")]
        CONFIG_MigrationFailed,
        /// <summary>
        /// Fehler bei der Migration der Daten des Elements.
        /// </summary>
        [String("Bei der Migration der Daten des Elements ist ein Fehler aufgetreten.")]
        CONFIG_DataMigrationFailed,
        /// <summary>
        /// Fehler wenn die Konfigurationsdatei nicht gelesen werden kann.
        /// </summary>
        [String("Angegebene Konfigurationsdatei konnte nicht gelesen werden. (Pfad: '{0}')")]
        CONFIG_NotExisting,
        /// <summary>
        /// Fehler wenn der Stream nicht gelesen werden konnte.
        /// </summary>
        [String("Angegebener Stream konnte nicht gelesen werden.")]
        Config_NoStream,
        /// <summary>
        /// Fehler wenn die XML-Datei nicht geschrieben werden kann.
        /// </summary>
        [String("Angegebene XML-Datei konnte nicht geschrieben werden. (Pfad: '{0}')")]
        CONFIG_CouldNotBeSaved,
        /// <summary>
        /// Fehler wenn die XML-Datei nicht in den Stream geschrieben werden konnte.
        /// </summary>
        [String("Angegebene XML-Datei konnte nicht zu dem Stream geschrieben werden.")]
        CONFIG_CouldNotBeWritten,
        /// <summary>
        /// Fehler wenn die Datei nicht gelöscht werden konnte.
        /// </summary>
        [String("Angegebene Konfigurationsdatei konnte nicht gelöscht werden. (Pfad: '{0}')")]
        CONFIG_CouldNotBeDeleted,
        /// <summary>
        /// Fehler wenn der Wert eines Schrittattributs nicht gelesen werden kann.
        /// </summary>
        [String("Der Wert eines Schrittattributs konnte nicht gelesen werden.")]
        CONFIG_StepValue_ParseFailed,
        /// <summary>
        /// Fehler wenn die Beispielanwendungen nicht gelesen werden können.
        /// </summary>
        [String("Die Beispielanwendungen konnten nicht eingelesen werden.")]
        CONFIG_SampleApplications_ReadFailed,
        /// <summary>
        /// Die Komponente wurde erfolgreich gespeichert.
        /// </summary>
        [String("Die Komponente '{0}' vom Typ '{1}' wurde erfolgreich gespeichert.")]
        CONFIG_MATERIAL_Saved,
        /// <summary>
        /// Die Komponenten wurde nicht gespeichert, da ein unerwarteter Fehler aufgetreten ist.
        /// </summary>
        [String("Die Komponente '{0}' vom Typ '{1}' konnte nicht gespeichert werden, da ein unbekannter Fehler aufgetreten ist.")]
        CONFIG_MATERIAL_CouldNotbeSaved_DueToUnknownError,
        /// <summary>
        /// Die Komponente konnte nicht gespeichert werden, da der Name ungültig ist.
        /// </summary>
        [String("Die Komponente '{0}' vom Typ '{1}' konnte nicht gespeichert werden, da der Name ungültig ist.")]
        CONFIG_MATERIAL_CouldNotbeSaved_InvalidName,
        /// <summary>
        /// Die Komponente konnte nicht gespeichert werden, da der Name bereits vorhanden ist.
        /// </summary>
        [String("Die Komponente '{0}' vom Typ '{1}' konnte nicht gespeichert werden, da der Name bereits in Verwendung ist.")]
        CONFIG_MATERIAL_CouldNotbeSaved_NameAlreadyExists,
        /// <summary>
        /// Das Update der Ixveren-Lib ist fehlgeschlagen.
        /// </summary>
        [String("Beim Update der Materialien in der Ixveren-Bibliothek ist ein Fehler aufgetreten.")]
        CONFIG_MATERIAL_UpdateIxverenLibFailed,
        /// <summary>
        /// Der Konfigurationsdialog ist geöffnet worden.
        /// </summary>
        [String("Der Konfigurationsdialog für die '{0}'-Konfiguration wurde geöffnet. ({1})")]
        CONFIG_DialogOpened,
        /// <summary>
        /// Der Dialog wurde abgebrochen.
        /// </summary>
        [String("Die Konfiguration der '{0}'-Komponente wurde abgebrochen")]
        CONFIG_Cancelled,
        /// <summary>
        /// Die Konfigurationsdatei konnte zurückgesetzt werden.
        /// </summary>
        [String("Die Konfiguration der '{0}'-Komponente wurde erfolgreich zurückgesetzt.")]
        CONFIG_Component_Reset_Succeeded,
        /// <summary>
        /// Die Konfigurationsdatei konnte nicht zurückgesetzt werden.
        /// </summary>
        [String("Die Konfiguration der '{0}'-Komponente konnte nicht zurückgesetzt werden. (Evtl. ist diese nicht mehr vorhanden?)")]
        CONFIG_Componente_Reset_Failed,
        /// <summary>
        /// Die ältere Konfigurationsdatei wurde erfolgreich gelöscht.
        /// </summary>
        [String("Die ältere Konfigurationsdatei wurde erfolgreich gelöscht. (Pfad: '{0}')")]
        CONFIG_Componente_OldFileDelete_Succeeded,
        /// <summary>
        /// Die ältere Konfigurationsdatei konnte nicht gelöscht werden.
        /// </summary>
        [String("Die ältere Konfigurationsdatei konnte nicht gelöscht werden. (Pfad: '{0}')")]
        CONFIG_Componente_OldFileDelete_Failed,
        /// <summary>
        /// Im Simulationscode ist ein Fehler aufgetreten, da ein Dispense nicht zugeordnet werden konnte.
        /// </summary>
        [String("Es konnte beim Dispense kein Ziel bestimmt werden, obwohl noch Vorgänge vorhanden sind")]
        INSTRUCTION_NoDispenseTargetAvailable,
        /// <summary>
        /// Im Simulationscode ist ein Fehler aufgetreten, da ein Aspirate nicht zugeordnet werden konnte.
        /// </summary>
        [String("Es konnte beim Aspirate keine Quelle bestimmt werden, obwohl noch Vorgänge vorhanden sind")]
        INSTRUCTION_NoAspirateSourceAvailable,
        /// <summary>
        /// Das Gesamtvolumen eines einzelnen Transfers ist zu groß für die Pipette.
        /// </summary>
        [String("Das Gesamtvolumen eines einzelnen Transfer ist groß für die Pipette. Sicherheitsfallback angewendet.")]
        INSTRUCTION_VolumeToHigh,
        /// <summary>
        /// Das Volumen eines Ziels passt zusammen mit dem ersten und letzten Dispense nicht in die Spitze.
        /// </summary>
        [String("Das Volumen des Ziels passt zusammen mit dem ersten und letzten Dispense-Volumen nicht in die Spitze.")]
        INSTRUCTION_RepeatDispense_VolumeExceedsTip,
        /// <summary>
        /// Beim parsen des String-Items ist ein Fehler aufgetreten.
        /// </summary>
        [String("Das parsen des Tuple-Item ist fehlgeschlagen. String-Wert {0}, Zieltyp {1}")]
        EXTENSION_ReadTupleItem_Failed,
        /// <summary>
        /// Aktuell ist von einer Portierten Version auszugehen.
        /// </summary>
        [String("Es wurde festgestellt, dass es sich um eine Portable-Version handelt. Aus diesem Grund wird die Update-Funktionalität deaktiviert.")]
        UPDATE_IsCopyDeployment,
        /// <summary>
        /// Dialog für die Auswahl von Komponenten von der Labware.
        /// </summary>
        [String("Dialog für die Auswahl von Labwarekomponenten geöffnet.")]
        CONFIG_SelectLabwareDialog_Openeded,
        /// <summary>
        /// Dialog für die Auswahl der Steps anzeigen.
        /// </summary>
        [String("Dialog für die Auswahl eines Schritts geöffnet.")]
        CONFIG_SelectStepDialog_Openeded,
        /// <summary>
        /// Eine Auswahl der Komponente wurde durchgeführt.
        /// </summary>
        [String("Auswahl einer Labwarekomponente durchgeführt. (Gewählte Komponente: '{0}')")]
        CONFIG_SelectLabwareDialog_Closed,
        /// <summary>
        /// Dialog wurde abrgebrochen.
        /// </summary>
        [String("Auswahl einer Labwarekomponente abgebrochen.")]
        CONFIG_SelectLabwareDialog_Cancelled,
        /// <summary>
        /// Es ist ein Update verfügbar.
        /// </summary>
        [String("Es steht eine neue Version zur Verfügung")]
        UPDATE_UpdateAvailable,
        /// <summary>
        /// Überprüfe auf Updates.
        /// </summary>
        [String("Überprüfe auf Updates...")]
        UPDATE_CheckForUpdate,
        /// <summary>
        /// Überprüfe auf Updates abgeschlossen.
        /// </summary>
        [String("Überprüfe auf Updates - abgeschlossen")]
        UPDATE_CheckForUpdateCompleted,
        /// <summary>
        /// Lade aktuelle Version herunter.
        /// </summary>
        [String("Lade neue Versionen herunter...")]
        UPDATE_DownloadRelease,
        /// <summary>
        /// Neue Version herunterladen abgeschlossen.
        /// </summary>
        [String("Lade neue Versionen herunter - abgeschlossen")]
        UPDATE_DownloadReleaseCompleted,
        /// <summary>
        /// Anwenden der neuen Versionen.
        /// </summary>
        [String("Wende neue Versionen an...")]
        UPDATE_ApplyReleases,
        /// <summary>
        /// Neue Version angewendet.
        /// </summary>
        [String("Wende neue Versionen an - abgeschlossen")]
        UPDATE_ApplyReleasesCompleted,
        /// <summary>
        /// Anwendung neu starten.
        /// </summary>
        [String("Die Anwendung wird neugestartet...")]
        UPDATE_RestartApp,
        /// <summary>
        /// Die Methode zur Suche nach Updates wurde geändert.
        /// </summary>
        [String("Die Aktualisierungsmethode wurde auf '{0}' geändert.")]
        SETTINGS_UpdateTypeChanged,
        /// <summary>
        /// Die ausgewählte Sprache wurde geändert.
        /// </summary>
        [String("Die Sprache wurde auf '{0}' geändert.")]
        SETTINGS_CultureUpdated,
        /// <summary>
        /// Der Pfad der User-Lib wurde geändert.
        /// </summary>
        [String("Der Bibliothekspfad wurde auf '{0}' geändert.")]
        SETTINGS_UserLibPathChanged,
        /// <summary>
        /// Fehler beim Update der gültigen COM-Ports.
        /// </summary>
        [String("Fehler beim Update der gültigen COM-Ports. Update wird beendet")]
        SETTINGS_Error_COMPortUpdate,
        /// <summary>
        /// Fehler beim prüfen des Pfads.
        /// </summary>
        [String("Fehler bei der Prüfung des gespeicherten Pfads {0}: {1}. Pfad wird aus der Konfig entfernt.")]
        SETTINGS_Error_PathNotAccessible,
        /// <summary>
        /// Converter initialisiert.
        /// </summary>
        [String("Converter initialisiert. Applikation: {0} Bin-File {1}")]
        CONVERTER_Initialized,
        /// <summary>
        /// Start schreiben der Binärdatei.
        /// </summary>
        [String("Schreiben des Binärfiles gestartet.")]
        CONVERTER_StartWrite,
        /// <summary>
        /// Start schreiben der Header.
        /// </summary>
        [String("Schreiben der Header-Daten gestartet.")]
        CONVERTER_StartHeader,
        /// <summary>
        /// Ende schreiben der Header.
        /// </summary>
        [String("Schreiben der Header-Daten abgeschlossen.")]
        CONVERTER_EndHeader,
        /// <summary>
        /// Start des Schreibens der Settings.
        /// </summary>
        [String("Schreiben der Settings-Daten gestartet.")]
        CONVERTER_StartSettings,
        /// <summary>
        /// Ende des Schreibens der Settings.
        /// </summary>
        [String("Schreiben der Settings-Daten abgeschlossen.")]
        CONVERTER_EndSettings,
        /// <summary>
        /// Startdes Schreibens der Deckdaten.
        /// </summary>
        [String("Schreiben der Deck-Daten gestartet.")]
        CONVERTER_StartDeck,
        /// <summary>
        /// Ende des schreibens der Deckdaten.
        /// </summary>
        [String("Schreiben der Deck-Daten abgeschlossen.")]
        CONVERTER_EndDeck,
        /// <summary>
        /// Start des schreibens der Reservoire.
        /// </summary>
        [String("Schreiben der Reservoir-Daten gestartet.")]
        CONVERTER_StartReservoir,
        /// <summary>
        /// Ende des Schreibens der Reservoire.
        /// </summary>
        [String("Schreiben der Reservoir-Daten abgeschlossen.")]
        CONVERTER_EndReservoir,
        /// <summary>
        /// Start des Schreibens der Plates und Tubeholder
        /// </summary>
        [String("Schreiben der Plate/Tubeholder-Daten gestartet.")]
        CONVERTER_StartPlates,
        /// <summary>
        /// Ende des Schreibens der Plates und Tubeholder
        /// </summary>
        [String("Schreiben der Plate/Tubeholder-Daten abgeschlossen.")]
        CONVERTER_EndPlates,
        /// <summary>
        /// Start des Schreibens der Steptable.
        /// </summary>
        [String("Schreiben der Steptabelle gestartet.")]
        CONVERTER_StartStepTable,
        /// <summary>
        /// Ende des Schreibens der Steptable.
        /// </summary>
        [String("Schreiben der Steptabelle abgeschlossen.")]
        CONVERTER_EndStepTable,
        /// <summary>
        /// Schreiben der Step spezifischen Daten.
        /// </summary>
        [String("Schreiben Daten für Schritt {0}.")]
        CONVERTER_WriteStepData,
        /// <summary>
        /// Start des schreibens der Transferstep Daten.
        /// </summary>
        [String("Schreiben der Transfer-Step-Daten gestartet.")]
        CONVERTER_StartTransferData,
        /// <summary>
        /// Schreiben der Pipetting-Daten.
        /// </summary>
        [String("Schreiben der Pipetting-Daten.")]
        CONVERTER_PipettingData,
        /// <summary>
        /// Schreiben der Source-Daten.
        /// </summary>
        [String("Schreiben der Source-Daten.")]
        CONVERTER_SourceData,
        /// <summary>
        /// Schreiben der Target-Daten.
        /// </summary>
        [String("Schreiben der Target-Daten.")]
        CONVERTER_TargetData,
        /// <summary>
        /// Schreiben der Waste-Daten.
        /// </summary>
        [String("Schreiben der Waste-Daten.")]
        CONVERTER_WasteData,
        /// <summary>
        /// Schreiben der TipChage Daten.
        /// </summary>
        [String("Schreiben der TipChange-Daten.")]
        CONVERTER_TipChangeData,
        /// <summary>
        /// Schreiben der SourceMix Daten.
        /// </summary>
        [String("Schreiben der SourceMix-Daten.")]
        CONVERTER_SourceMixData,
        /// <summary>
        /// Schreiben der TargetMix Daten.
        /// </summary>
        [String("Schreiben der TargetMix-Daten.")]
        CONVERTER_TargetMixData,
        /// <summary>
        /// Schreiben der SourceTipTouch Daten.
        /// </summary>
        [String("Schreiben der SourceTipTouch-Daten.")]
        CONVERTER_SourceTipTouchData,
        /// <summary>
        /// Schreiben der TargetTipTouch Daten.
        /// </summary>
        [String("Schreiben der TargetTipTouch-Daten.")]
        CONVERTER_TargetTipTouchData,
        /// <summary>
        /// Schreiben der Various Daten.
        /// </summary>
        [String("Schreiben der Various-Daten.")]
        CONVERTER_VariousData,
        /// <summary>
        /// Ende des Schreibens der Transferstep Daten.
        /// </summary>
        [String("Schreiben der Transfer-Step-Daten abgeschlossen.")]
        CONVERTER_EndTransferData,
        /// <summary>
        /// Start des Schreibens der Loopstep Daten.
        /// </summary>
        [String("Schreiben der Loop-Step-Daten gestartet.")]
        CONVERTER_StartLoopData,
        /// <summary>
        /// Ende des Schreibens der Loopstep Daten.
        /// </summary>
        [String("Schreiben der Loop-Step-Daten abgeschlossen.")]
        CONVERTER_EndLoopData,
        /// <summary>
        /// Start des schreibens der Delaystep Daten.
        /// </summary>
        [String("Schreiben der Delay-Step-Daten gestartet.")]
        CONVERTER_StartDelayData,
        /// <summary>
        /// Ende des schreibens der Delaystep Daten.
        /// </summary>
        [String("Schreiben der Delay-Step-Daten abgeschlossen.")]
        CONVERTER_EndDelayData,
        /// <summary>
        /// Start des Schreibens der Messagestep Daten.
        /// </summary>
        [String("Schreiben der Message-Step-Daten gestartet.")]
        CONVERTER_StartMessageData,
        /// <summary>
        /// Ende des Schreibens der Messagestep Daten.
        /// </summary>
        [String("Schreiben der Message-Step-Daten abgeschlossen.")]
        CONVERTER_EndMessageData,
        /// <summary>
        /// Ende des aktuellen schreibens der Binärdatei.
        /// </summary>
        [String("Schreiben der Binärfiles abgeschlossen.")]
        CONVERTER_EndWrite,
        /// <summary>
        /// Schreiben eines Volumewertes.
        /// </summary>
        [String("Name: {0} Volumenwert: {1}")]
        CONVERTER_WriteVolumeValue,
        /// <summary>
        /// Schreiben eines Längenwertes.
        /// </summary>
        [String("Name: {0} Längenwert: {1} Umrechnungsfaktor: {2}")]
        CONVERTER_WriteLengthValue,
        /// <summary>
        /// Schreiben eines bool-Wertes.
        /// </summary>
        [String("Name: {0} Bool-Value: {1}")]
        CONVERTER_WriteBoolValue,
        /// <summary>
        /// Schreiben eine Byte-Arrays.
        /// </summary>
        [String("Name: {0} Byte-Array: {1}")]
        CONVERTER_WriteByteArrayValue,
        /// <summary>
        /// Schreiben eines byte-Wertes.
        /// </summary>
        [String("Name: {0} Byte-Value: {1}")]
        CONVERTER_WriteByteValue,
        /// <summary>
        /// Schreiben eines Short-wertes.
        /// </summary>
        [String("Name: {0} Short-Value: {1}")]
        CONVERTER_WriteShortValue,
        /// <summary>
        /// Schreiben eines Int-Wertes.
        /// </summary>
        [String("Name: {0} Integer-Value: {1}")]
        CONVERTER_WriteIntValue,
        /// <summary>
        /// Schreiben eines Stringwertes.
        /// </summary>
        [String("Name. {0} String: {1} Länge: {2}")]
        CONVERTER_WriteStringValue,
        /// <summary>
        /// CommunicationManager initialisiert.
        /// </summary>
        [String("CommunicationManager initialisiert")]
        COMMUNICATION_Initialized,
        /// <summary>
        /// Start der Überprüfung auf die Treiber.
        /// </summary>
        [String("Überprüfen der Treiber...")]
        COMMUNICATION_CheckingDrivers,
        /// <summary>
        /// Ein geeigneter Treiber wurde gefunden.
        /// </summary>
        [String("Treiber gefunden")]
        COMMUNICATION_DriverFound,
        /// <summary>
        /// Es wurde kein geeigneter Treiber gefunden.
        /// </summary>
        [String("Keine Treiber gefunden!")]
        COMMUNICATION_NoDriverFound,
        /// <summary>
        /// Start der Aktualisierung der Verbindungen.
        /// </summary>
        [String("Verbindungen werden aktualisiert...")]
        COMMUNICATION_RefreshingConnections,
        /// <summary>
        /// Fehler beim abruf der Portliste.
        /// </summary>
        [String("Fehler beim Abruf der Port-Liste")]
        COMMUNICATION_PortRequestError,
        /// <summary>
        /// Fehler beim aktualisieren des dargestellten Gerätezustandes.
        /// </summary>
        [String("Fehler bei der Aktualisierung der aktuell angezeigten Pipette")]
        COMMUNICATION_RefreshCurrentDevice,
        /// <summary>
        /// Die Anzahl der Verbundenen Geräte wurde erkannt.
        /// </summary>
        [String("{0} Ports verbunden")]
        COMMUNICATION_PortsConnectedCount,
        /// <summary>
        /// Die Verbindung mit einem bestimmten Port ging verloren.
        /// </summary>
        [String("Verbindung mit Port {0} verloren")]
        COMMUNICATION_ConnectionLost,
        /// <summary>
        /// Das aktualisieren der Verbindungen ist abgeschlossen.
        /// </summary>
        [String("Aktualisierung der Verbindungen abgeschlossen")]
        COMMUNICATION_RefreshComplete,
        /// <summary>
        /// Die Verbindung mit einem bestimmten Port wird geschlossen.
        /// </summary>
        [String("Verbindung auf Port {0} wird geschlossen")]
        COMMUNICATION_ClosingConnection,
        /// <summary>
        /// Die Verbindung mit einem bestimmten Port wurde geschlossen.
        /// </summary>
        [String("Verbindung auf Port {0} geschlossen")]
        COMMUNICATION_ConnectionClosed,
        /// <summary>
        /// Es wurde versucht eine geschlossene Verbindung zu schliesszen.
        /// </summary>
        [String("Keine Verbindung auf Port {0} offen.")]
        COMMUNICATION_ConnectionNotOpen,
        /// <summary>
        /// Alle Verbindungen werden geschlossen.
        /// </summary>
        [String("Alle Verbindungen werden geschlossen... Verbundene Geräte: {0}")]
        COMMUNICATION_ConnectionsToSleep,
        /// <summary>
        /// Alle Verbindungen wurden bereits geschlossen.
        /// </summary>
        [String("Verbindungen wurden schon geschlossen...")]
        COMMUNICATION_ConnectionAlreadyAsleep,
        /// <summary>
        /// Die Verbindung auf einem bestimmten Port wird geschlossen.
        /// </summary>
        [String("Verbindung auf Port {0} wird geschlossen... Command: {1}")]
        COMMUNICATION_GoingToSleep,
        /// <summary>
        /// Auf einem bestimmten Port ist keine Verbindung offen.
        /// </summary>
        [String("Keine Verbindung auf Port {0} ist offen")]
        COMMUNICATION_NoConnectionOpen,
        /// <summary>
        /// Die Verbindung mit einem bestimmten Port wird geöffnet.
        /// </summary>
        [String("Verbindung mit Port {0} wird geöffnet...")]
        COMMUNICATION_OpeningConnection,
        /// <summary>
        /// Die Verbindung mit einem bestimmten Port ist offen.
        /// </summary>
        [String("Verbindung mit Port {0} ist offen.")]
        COMMUNICATION_ConnectionOpen,
        /// <summary>
        /// Die Verbindung mit einem bestimmten Port konnte nicht geöffnet werden.
        /// </summary>
        [String("Verbindung mit Port {0} konnte nicht geöffnet werden.")]
        COMMUNICATION_ConnectionCouldNotBeOpened,
        /// <summary>
        /// Es besteht bereits eine Verbindung mit einem anderen Port.
        /// </summary>
        [String("Eine Verbindung existiert schon mit einem anderen Port.")]
        COMMUNICATION_AlreadyConnectedToOtherPort,
        /// <summary>
        /// Eine Datei wird von einem Port gelesen.
        /// </summary>
        [String("Datei {1} auf Port {0} wird gelesen")]
        COMMUNICATION_ReadingFile,
        /// <summary>
        /// Eine Datei wurde erfolgreich gelesen.
        /// </summary>
        [String("Datei {0} wurde erfolgreich gelesen")]
        COMMUNICATION_ReadingFileSuccess,
        /// <summary>
        /// Die Programmliste wurde empfangen.
        /// </summary>
        [String("Programmliste empfangen. {0} Programme gefunden.")]
        COMMUNICATION_ReceivedProgramList,
        /// <summary>
        /// Eine Datei wird synchronisiert.
        /// </summary>
        [String("Datei {0} wird synchronisiert")]
        COMMUNICATION_SynchronizingFile,
        /// <summary>
        /// Ein Wert eines Schritts wird synchronisiert.
        /// </summary>
        [String("Schritt ({0}) Attribute {1} wird synchronisiert, neuer Wert {2}.")]
        COMMUNICATION_SynchronizingValue,
        /// <summary>
        /// Die Geräteinfo wird von einem Port abgefragt.
        /// </summary>
        [String("Gerätinfo wird von Port {0} abgefragt.")]
        COMMUNICATION_RequestingInfo,
        /// <summary>
        /// Die Programmliste wird von einem Port abgefragt.
        /// </summary>
        [String("Programmliste von Port {0} wird abgefragt.")]
        COMMUNICATION_RequestProgramList,
        /// <summary>
        /// Eine Anfrage wird an einen Port geschickt.
        /// </summary>
        [String("Anfrage des Typs {1} wird an Port {0} geschickt.")]
        COMMUNICATION_SendingRequest,
        /// <summary>
        /// Ein Fehler wurde empfangen.
        /// </summary>
        [String("Ein Fehler ist aufgetreten. Message:{0}. ErrorCode:{1} Command:{2}.")]
        COMMUNICATION_ErrorReceived,
        /// <summary>
        /// Das Array ist zu kurz für den Header.
        /// </summary>
        [String("Byte Array ist zu kurz für den Header. Kann Header nicht laden!")]
        COMMUNICATION_ErrorReadingHeader,
        /// <summary>
        /// Das Serialdevice wurde nicht initialisiert.
        /// </summary>
        [String("Command konnte nicht gesendet werden. SerialDevice ist NULL!")]
        COMMUNICATION_ErrorSerialDeviceNull,
        /// <summary>
        /// Ein Programm kann synchronisiert werden.
        /// </summary>
        [String("Das Programm {0} kann synchronisiert werden.")]
        COMMUNICATION_CanSynchronize,
        /// <summary>
        /// Das SerialDevice auf einem Port wird verworfen.
        /// </summary>
        [String("SerialDevice auf Port {0} wird weggeworfen")]
        COMMUNICATION_DisposingPort,
        /// <summary>
        /// Das SerialDevice auf einem Port wird abgelegt.
        /// </summary>
        [String("SerialDevice auf Port {0} wird abgelegt")]
        COMMUNICATION_RetirePort,
        /// <summary>
        /// Der Buffer eines Ports wird geleert.
        /// </summary>
        [String("Buffer für Port {0} wird geleert.")]
        COMMUNICATION_ClearingBuffer,
        /// <summary>
        /// Eine Datei wird an einen Port gesendet.
        /// </summary>
        [String("Datei {0} wird an Port {1} gesendet. Größe: {2}")]
        COMMUNICATION_SendingFile,
        /// <summary>
        /// Eine Datei kann nicht gesendet werden, da die Verbindung bereits geschlossen ist.
        /// </summary>
        [String("Datei {0} kann nicht an Port {1} gesendet. Verbindung bereits geschlossen.")]
        COMMUNICATION_SendingFilePortClosed,
        /// <summary>
        /// Das Programm konnte nicht an die Pipette gesendet werden.
        /// </summary>
        [String("Das Programm konnte nicht an die Pipette gesendet werden.")]
        COMMUNICATION_SendingFileFailed,
        /// <summary>
        /// Eine Antwort wurde von einem Port empfangen.
        /// </summary>
        [String("Antwort von Port {0} empfangen. Command: {1}")]
        COMMUNICATION_AnswerReceived,
        /// <summary>
        /// Die Anfrage ist fehlgeschlagen, da das Gerät beschäftigt ist.
        /// </summary>
        [String("Anfrage auf Port {0} fehlgeschlagen! Das gerät ist beschäftigt. Command: {1}")]
        COMMUNICATION_IsBusy,
        /// <summary>
        /// Die Anfrage ist fehlgeschlagen, da der Port nicht offen ist.
        /// </summary>
        [String("Anfrage auf Port {0} fehlgeschlagen! Port {0} ist nicht offen. Command: {1}")]
        COMMUNICATION_PortClosed,
        /// <summary>
        /// Das Gerät auf einem Port ist inkompatibel.
        /// </summary>
        [String("Gerät auf Port {0} ist Inkompatibel! Command: {1}")]
        COMMUNICATION_DeviceIncompatible,
        /// <summary>
        /// Der Port ist beschäftigt, die Anfrage wird gehalten.
        /// </summary>
        [String("Port {0} ist beschäftigt, die Anfrage wird gehalten... Command: {1}")]
        COMMUNICATION_CommandOnHold,
        /// <summary>
        /// Der CommunicationManager wird aufgeweckt.
        /// </summary>
        [String("CommuncationManager wird aufgeweckt")]
        COMMUNICATION_WakeupConnections,
        /// <summary>
        /// Das befragte Gerät konnte nicht gefunden werden.
        /// </summary>
        [String("Das Gerät aus der Liste ist NULL")]
        COMMUNICATION_DeviceIsNull,
        /// <summary>
        /// Das befragte Gerät wird geschlossen.
        /// </summary>
        [String("Gerät auf Port {0} wird geschlossen...")]
        COMMUNICATION_DeviceGoingToSleep,
        /// <summary>
        /// Die Verbindungen wurden geschlossen.
        /// </summary>
        [String("Alle Verbindungen wurden geschlossen. Vergangene Zeit: {0}ms.")]
        COMMUNICATION_PortsPutToSleep,
        /// <summary>
        /// CommunicationManager wartet auf das Herunterfahren der Ports.
        /// </summary>
        [String("Wartet bis alle Verbindungen geschlossen sind...")]
        COMMUNICATION_WaitForShutdown,
        /// <summary>
        /// CommunicationManager wartet auf das Herunterfahren der Ports.
        /// </summary>
        [String("Nicht alle Ports sind geschlossen... Wartet 100ms...")]
        COMMUNICATION_WaitingForShutdown,
        /// <summary>
        /// CommunicationManager wird entsorgt.
        /// </summary>
        [String("Disposing CommunicationManager...")]
        COMMUNICATION_DisposingManager,
        /// <summary>
        /// SerialDevice informiert den CommunicationManager über einen Fehler.
        /// </summary>
        [String("Fehler im SerialDevice - Preview-Event")]
        COMMUNICATION_OnErrorDetectedPreview,
        /// <summary>
        /// SerialDevice informiert den CommunicationManager über einen Fehler.
        /// </summary>
        [String("Fehler im SerialDevice")]
        COMMUNICATION_OnErrorDetected,
        /// <summary>
        /// Information über den Verbindungsstatus des Ports.
        /// </summary>
        [String("Aktueller Status für Port {0}: {1}")]
        COMMUNICATION_PortCurrentCommunicationState,
        /// <summary>
        /// Fehler beim erstellen des Report.
        /// </summary>
        [String("Report für die Config {0} konnte nicht erstellt werden.")]
        REPORT_ErrorGenerate,
        /// <summary>
        /// Report für eine Config wurde erfolgreich erstellt.
        /// </summary>
        [String("Report für die Config {0} wurde erfolgreich erstellt. Pfad: {1}.")]
        REPORT_GenerateSucceeded,
        /// <summary>
        /// Der Report für eine Config konnte nicht geöffnet werden.
        /// </summary>
        [String("Report für die Config {0} konnte nicht geöffnet werden. Pfad: {1}.")]
        REPORT_ErrorOpen,
        /// <summary>
        /// Der Report für die Config ist bereits offen.
        /// </summary>
        [String("Report ist bereits offen. Pfad: {0}.")]
        REPORT_ReportAlreadyOpen,
        /// <summary>
        /// Die Erstellung des Reports für eine Config wird gestartet.
        /// </summary>
        [String("Report für die Config {0} wird erstellt. Pfad: {1}.")]
        REPORT_RenderStarting,
        /// <summary>
        /// Der Report für eine Config konnte nicht gespeichert werden.
        /// </summary>
        [String("Report für die Config {0} konnte nicht gespeichert werden. Pfad: {1}.")]
        REPORT_ErrorWrite,
        /// <summary>
        /// Bei der Generierung des Report ist ein Fehler aufgetreten.
        /// </summary>
        [String("Task für die Erstellung eines Reports ist fehlgeschlagen.")]
        REPORT_TaskFailed,
        /// <summary>
        /// Die Generierung des Report wurde durch den Benutzer abgebrochen.
        /// </summary>
        [String("Generierung des Report wurde durch den Benutzer abgebrochen.")]
        REPORT_GenerationCancel,
        /// <summary>
        /// Der Abruf einer lokalisierten Ressource ist fehlgeschlagen.
        /// </summary>
        [String("Der Abruf einer lokalisierten Ressource ist fehlgeschlagen. Key:{0} Time:{1}")]
        REPORT_LocalizeRessource_Faild,
        /// <summary>
        /// Fehler beim manuellen Beenden des Report-Prozessors.
        /// </summary>
        [String("Fehler beim manuellen Beenden des Report processor")]
        REPORT_CancelFailed,
        /// <summary>
        /// Der Report-Prozessor wurde beendet.
        /// </summary>
        [String("Report-Prozessor beendet. ExitCode: {0}")]
        REPORT_Exited,
        /// <summary>
        /// Der Report-Prozessor wurde erfolgreich gestartet.
        /// </summary>
        [String("Report-Prozessor erfolgreich gestartet.")]
        REPORTPROCESSOR_ServerStartupComplete,
        /// <summary>
        /// Info wird an den Report-Prozessor gesendet.
        /// </summary>
        [String("Info wird an Report-Prozessor gesendet")]
        REPORTPROCESSOR_ServerSendingInfo,
        /// <summary>
        /// Der Report-Prozessor hat Info-Daten empfangen.
        /// </summary>
        [String("Der Report-Prozessor hat {0} Byte an Info-Daten empfangen.")]
        REPORTPROCESSOR_ClientReceivedInfo,
        /// <summary>
        /// Die Info-Daten wurden erfolgreich eingelesen.
        /// </summary>
        [String("Die Info-Daten wurden erfolgreich eingelesen")]
        REPORTPROCESSOR_ClientInfoRead,
        /// <summary>
        /// Die Info-Daten konnten nicht eingelesen werden.
        /// </summary>
        [String("Die Info-Daten konnten nicht eingelesen werden.")]
        REPORTPROCESSOR_ClientInfoFailed,
        /// <summary>
        /// Der Report-Prozessor hat Konfigurations-Daten empfangen.
        /// </summary>
        [String("Report-Prozessor hat {0} Byte an Konfigurations-Daten empfangen.")]
        REPORTPROCESSOR_ClientReceivedConfig,
        /// <summary>
        /// Die Konfigurationsdatei konnte erfolgreich eingelesen werden.
        /// </summary>
        [String("Die Konfiguration wurde erfolgreich eingelesen.")]
        REPORTPROCESSOR_ClientConfigRead,
        /// <summary>
        /// Die Konfigurationsdatei konnte nicht eingelesen werden.
        /// </summary>
        [String("Die Konfiguration konnte nicht gelesen werden.")]
        REPORTPROCESSOR_ClientConfigFailed,
        /// <summary>
        /// Report-Prozessor hat eine Ressource angefragt.
        /// </summary>
        [String("An frage des Report-Prozessor nach der Ressource: {0}")]
        REPORTPROCESSOR_ClientRequestingResource,
        /// <summary>
        /// Report-Prozessor hat eine Ressource empfangen.
        /// </summary>
        [String("Resource {0} wurde vom Report-Prozessor empfangen. Wert: {1}")]
        REPORTPROCESSOR_ClientReceivedResource,
        /// <summary>
        /// Info konnte nicht an den Report-Prozessor gesendet werden.
        /// </summary>
        [String("Info konnte nicht an den Report-Prozessor gesendet werden.")]
        REPORTPROCESSOR_ServerSendingInfoFailed,
        /// <summary>
        /// Config wird an den Report-Prozessor gesendet.
        /// </summary>
        [String("Config wird an Report-Prozessor gesendet")]
        REPORTPROCESSOR_ServerSendingConfig,
        /// <summary>
        /// Config konnte nicht an den Report-Prozessor gesendet werden.
        /// </summary>
        [String("Config konnte nicht an den Report-Prozessor gesendet werden.")]
        REPORTPROCESSOR_ServerSendingConfigFailed,
        /// <summary>
        /// Der Server hat eine Ressourcenabfrage empfangen.
        /// </summary>
        [String("Server hat eine Ressourcenabfrage empfangen. Key: {0}")]
        REPORTPROCESSOR_ServerReceivedResourceRequest,
        /// <summary>
        /// Der Report-Prozessor ist erfolgreich abgeschlossen.
        /// </summary>
        [String("Der Report-Prozessor ist erfolgreich abgeschlossen.")]
        REPORTPROCESSOR_ReportGenerated,
        /// <summary>
        /// Der Report-Prozessor ist in einen Fehler gelaufen.
        /// </summary>
        [String("Der Report-Prozessor ist in einen Fehler gelaufen!")]
        REPORTPROCESSOR_ReportGenerationFailed,
        /// <summary>
        /// Die Report-PDF wird von einem anderen Prozess verwendet.
        /// </summary>
        [String("Die Report-PDF wird von einem anderen Prozess verwendet.")]
        REPORTPROCESSOR_ReportIsOpen,
        /// <summary>
        /// Die Report-PDF konnte nicht geöffnet werden.
        /// </summary>
        [String("Die Report-PDF konnte nicht geöffnet werden.")]
        REPORTPROCESSOR_FailedToOpen,
        /// <summary>
        /// Der Report-Prozessor soll herunterfahren.
        /// </summary>
        [String("Der Report-Prozessor soll runter fahren.")]
        REPORTPROCESSOR_ServerShutdownClient,
        /// <summary>
        /// Der Report-Prozessor wird heruntergefahren.
        /// </summary>
        [String("Der Report-Prozessor wird runter gefahren.")]
        REPORTPROCESSOR_ClientShuttingDown,
        /// <summary>
        /// Der Report-Prozessor wird heruntergefahren.
        /// </summary>
        [String("Der Report-Prozessor wird runter gefahren.")]
        REPORTPROCESSOR_ServerShuttingDown,
        /// <summary>
        /// Render eine Debug-Bild eines Controls.
        /// </summary>
        [String("Render-Debug-Info Control {0}. Zeitspanne {1}")]
        RENDERCONTROL_RenderingDebugInfo,
        /// <summary>
        /// Das Rendern eines Debug-Bilds wurde nach 5s abgebrochen.
        /// </summary>
        [String("Render-Debug-Info Control {0}. Abbruch nach 5s")]
        RENDERCONTROL_RenderingToLong,
        /// <summary>
        /// Ein Control wurde erfolgreich in eine Bilddatei umgewandelt.
        /// </summary>
        [String("Das Control {0} wurde erfolgreich in eine Bilddatei umgewandelt.")]
        RENDERCONTROL_RenderingSucceeded,
        /// <summary>
        /// Ein Control konnte nicht in eine Bilddatei umgewandelt werden.
        /// </summary>
        [String("Das Control {0} konnte nicht in eine Bilddatei umgewandelt werden.")]
        RENDERCONTROL_RenderingFailed,
        /// <summary>
        /// Die temporäre Datei wurde erfolgreich abgelegt.
        /// </summary>
        [String("Die Bilddatei wurde erfolgreich gespeichert. Pfad: {0}")]
        RENDERCONTROL_TempSave,
        /// <summary>
        /// Die temporäre Datei konnte nicht abgelegt werden.
        /// </summary>
        [String("Die Bilddatei konnte nicht gespeichert werden.")]
        RENDERCONTROL_TempSaveFailed,
        /// <summary>
        /// Das Erstellen einer Datei ist fehlgeschlagen.
        /// </summary>
        [String("Die Erstellung der Report-Zipdatei oder der Anleitung-Textdatei ist fehlgeschlagen.")]
        REPORTERROR_Failed,
        /// <summary>
        /// FillingInformations nicht vorhanden.
        /// </summary>
        [String("Es wurden in der Konfiguration keine FillingInformations gefunden.")]
        SIMULATION_StepStarVolume_NoFillingInformations,
        /// <summary>
        /// WellInformations nicht vorhanden.
        /// </summary>
        [String("Es wurden in der Konfiguration keine WellInformations gefunden.")]
        SIMULATION_StepStarVolume_NoWellInformations,
        /// <summary>
        /// Fehler bei der Synchronisation der Füllzustände.
        /// </summary>
        [String("Beim synchronisieren der Füllzustände wurden einige WellFillings nicht gefunden.")]
        SIMULATION_SynFillingsMissingWellFillings,
        /// <summary>
        /// Single-LogMessage
        /// </summary>
        [String("Information: {0}")]
        SINGLELOGMESSAGE_Exception,
        /// <summary>
        /// Fehler beim Import eines Elements.
        /// </summary>
        [String("Beim Import des Elements ist ein Fehler aufgetreten.")]
        LIBRARY_IMPORTFAILED,
        /// <summary>
        /// Fehler beim Befüllen einer der Tabellen im Report.
        /// </summary>
        [String("Ein Fehler beim befüllen der Tabellen im Report ist aufgetreten.")]
        DATAOBJECT_GetTabelInfoFailed,
        /// <summary>
        /// Fehler beim Abholen der Werte für eines oder mehrere Infobereiche im Report.
        /// </summary>
        [String("Ein Fehler beim Abholen der Werte für {0} ist aufgetreten.")]
        DATAOBJECT_GetValuesFaild,
        /// <summary>
        /// Labware Informationen nicht vollständig.
        /// </summary>
        [String("Ein Fehler beim erstellen des Reports ist aufgetreten. Labware Informationen der {0} sind nicht vollständig.")]
        REPORTERROR_MissingInformation,
        /// <summary>
        /// Fehler Bei den Werten für die Anzeige im Report.
        /// </summary>
        [String("Es fehlen wichtige Werte für die Datenanzeige im Report. {0}.")]
        DATAOBJECT_MissingValues,
        /// <summary>
        /// Fehler bei den Methodendaten (Fehlend / Werte / Keine Beschreibung vorhanden)
        /// </summary>
        [String("Folgende Daten sind nicht vollständig oder inkorrekt: {0}.")]
        MAINREPORT_MissingData,
        /// <summary>
        /// In der Validierung ist ein Fehler aufgetreten.
        /// </summary>
        [String("In der Validierung der eines Schritts ist ein Fehler aufgetreten.")]
        VALIDATION_ErrorOccured,
        /// <summary>
        /// Beim setzen der sichtbarkeit ist in Validation, ein Fehler aufgetreten.
        /// </summary>
        [String("In der Aktualisierung der Sichtbarkeit der Validierungsmeldungen ist ein Fehler aufgetreten.")]
        VALIDATION_UpdateVisiblity_ErrorOccured,
        /// <summary>
        /// Das Laden von Control-Komponenten wurde gestartet.
        /// </summary>
        [String("Das Laden des Controls wurde gestartet.")]
        CONTROLS_MethodsLoaded_Start,
        /// <summary>
        /// Das Laden von Control-Komponenten wurde beendet.
        /// </summary>
        [String("Das Laden des Controls wurde beendet")]
        CONTROLS_MethodsLoaded_End,
        /// <summary>
        /// Das Entladen von Control-Komponenten wurde gestartet.
        /// </summary>
        [String("Das Entladen des Controls wurde gestartet.")]
        CONTROLS_MethodsUnloaded_Start,
        /// <summary>
        /// Das Entladen von Control-Komponenten wurde beendet.
        /// </summary>
        [String("Das Entladen des Controls wurde beendet.")]
        CONTROLS_MethodsUnloaded_End,
        /// <summary>
        /// Das ändern eines Toggle-Control-Wertes wurde gestartet
        /// </summary>
        [String("Die Änderung eines Toggel-Wertes wurde gestartet.")]
        CONTROLS_ValueChanged_Start,
        /// <summary>
        /// Das ändern eines Toggle-Control-Wertes wurde beendet
        /// </summary>
        [String("Die Änderung eines Toggel-Wertes wurde beendet.")]
        CONTROLS_ValueChanged_End,
        /// <summary>
        /// Das ändern eines Step-Wertes wurde gestartet.
        /// </summary>
        [String("Die Änderung des Step-Werts wurde gestartet..")]
        CONTROLS_StepValueChanged_Start,
        /// <summary>
        /// Das ändern eines Step-Wertes wurde beendet
        /// </summary>
        [String("Die Änderung des Step-Werts wurde beendet.")]
        CONTROLS_StepValueChanged_End,
        /// <summary>
        /// Das Erstellen der Offset-Ellipse wurde gestartet.
        /// </summary>
        [String("Das Erstellen einer Offset-Ellipse wurde gestartet.")]
        CONTROLS_CreateOffsetEllipse_Start,
        /// <summary>
        /// Das Erstellen der Offset-Ellipse wurde beendet.
        /// </summary>
        [String("Das Erstellen einer Offset-Ellipse wurde beendet.")]
        CONTROLS_CreateOffsetEllipse_End,
        /// <summary>
        /// Das erneute Erstellen der Offset-Ellipse wurde gestartet.
        /// </summary>
        [String("Das erneute Erstellen (REDRAW) einer Offset-Ellipse wurde gestartet.")]
        CONTROLS_RecreateOffsetEllipse_Start,
        /// <summary>
        /// Das erneute Erstellen der Offset-Ellipse wurde beendet.
        /// </summary>
        [String("Das erneute Erstellen (REDRAW) einer Offset-Ellipse wurde beendet.")]
        CONTROLS_RecreateOffsetEllipse_End,
        /// <summary>
        /// Das Control wurde geladen.
        /// </summary>
        [String("View {0} Loaded")]
        CONTROLS_ViewLoaded,
        /// <summary>
        /// Das Control wurde entladen.
        /// </summary>
        [String("View {0} UnLoaded")]
        CONTROLS_ViewUnLoaded,
        /// <summary>
        /// Das Fenster wurde geschlossen.
        /// </summary>
        [String("Geöffnetes Fenster wird geschlossen {0}")]
        CONTROLS_WindowClosed,
        /// <summary>
        /// Konvertieren des Inhalts des StepTabs
        /// </summary>
        [String("Die Konvertierung der Tab-UserControls für den Step wurde gestartet.")]
        CONVERTER_ConvertMethodTabs_Start,
        /// <summary>
        /// Konvertieren des Inhalts des StepTabs
        /// </summary>
        [String("Die Konvertierung der Tab-UserControls für den Step wurde beendet.")]
        CONVERTER_ConvertMethodTabs_End,
        /// <summary>
        /// Löschen des Links der UserControls.
        /// </summary>
        [String("Das Löschen (Zurücksetztung auf NULL) UserControls-Inhalte wurde gestartet.")]
        CONVERTER_ClearControlCache_Start,
        /// <summary>
        /// Löschen des Links der UserControls.
        /// </summary>
        [String("Das Löschen (Zurücksetztung auf NULL) UserControls-Inhalte wurde beendet.")]
        CONVERTER_ClearControlCache_End,
        /// <summary>
        /// Laden eines bestimmten UserControls
        /// </summary>
        [String("Das Aktualisieren des Controls {0} wurde gestartet.")]
        CONVERTER_ReloadCurrentControl_Start,
        /// <summary>
        /// Laden eines bestimmten UserControls beendet.
        /// </summary>
        [String("Das Aktualisieren des Controls {0} wurde beendet.")]
        CONVERTER_ReloadCurrentControl_End,
        /// <summary>
        /// SerialPort auf {0} wird abgelegt
        /// </summary>
        [String("Disposing SerialInterface auf Port {0}")]
        SERIALINTERFACE_DisposeInterface,
        /// <summary>
        /// Command an den SerialPort senden.
        /// </summary>
        [String("Command an SerialPort senden. CommandTyp: {0}")]
        SERIALINTERFACE_SendRequest,
        /// <summary>
        /// SerialPort öffnen.
        /// </summary>
        [String("SerialPort {0} wird geöffnet.")]
        SERIALINTERFACE_OpenPort,
        /// <summary>
        /// SerialPort schließen.
        /// </summary>
        [String("SerialPort {0} wird geschlossen.")]
        SERIALINTERFACE_ClosePort,
        /// <summary>
        /// Timeout auf dem SerialPort.
        /// </summary>
        [String("Timeout auf Port {0}")]
        SERIALINTERFACE_Timeout,
        /// <summary>
        /// Daten auf dem SerialPort empfangen.
        /// </summary>
        [String("Daten empfangen auf Port {0}. {1} Bytes.")]
        SERIALINTERFACE_DataReceived,
        /// <summary>
        /// Verbindung zum FTP-Server fehlgeschlagen.
        /// </summary>
        [String("Verbindung zum Ixveren FTP-Server fehlgeschlagen. Angefragt: {0}")]
        FTP_CONNECTION_FAILED,
        /// <summary>
        /// Die PDF Datei konnte nicht gestartet werden.
        /// </summary>
        [String("Die PDF Datei konnte nicht geöffnet werden.")]
        PDF_OPEN
    }
}
