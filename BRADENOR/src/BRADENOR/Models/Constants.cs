using System;
using System.Collections.Generic;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace BRADENOR.Models;

/// <summary>
/// Fixed names and codes the program shares between its parts. The enums carry a code, read with
/// GetCode().
/// </summary>
public static class Constants
{
    /// <summary>Extension appended to an encrypted file ("report.pdf" becomes "report.pdf.selsavia").</summary>
    public const string dotcyd = ".selsavia";

    /// <summary>Name of the recipients search box in the sharing view.</summary>
    public const string REC_QUERY = "recipientsBox";

    /// <summary>
    /// Steps of the first-start wizard, in the order Moove walks them: a failed backup from the
    /// presentation (1) shows the error step (4) and goes back three; the recovery mail (6) falls
    /// back two to the error step and goes on to the restore step (7).
    /// </summary>
    public static readonly string[] NavPopUp = { "WelcomePage", "PresentationSauvegarde", "EnterEmail", "KeySaved", "Error", "ResetPasswordPopup", "GetBackAccountMail", "RestoreAccount" };

    /// <summary>The organisation settings the user may set himself; the licence server sends the others.</summary>
    public static readonly string[] SecureSettingsUserKeys = { "CustomGoogleClientId", "CustomGoogleClientSecret" };

    /// <summary>MIME type by file extension (with its dot, lower case).</summary>
    public static readonly Dictionary<string, string> mapMimeType = new()
    {
        [".pdf"] = "application/pdf",
        [".txt"] = "text/plain",
        [".png"] = "image/png",
        [".jpg"] = "image/jpeg",
        [".jpeg"] = "image/jpeg",
        [".docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
        [".xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        [".pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
        [".odt"] = "application/vnd.oasis.opendocument.text",
        [".ods"] = "application/vnd.oasis.opendocument.spreadsheet",
        [".zip"] = "application/zip",
    };

    private static Dictionary<string, Bitmap>? _mapIcon;

    /// <summary>
    /// Icon by MIME type; "Default" serves every type without its own icon. Loaded on first use,
    /// from the program's assets.
    /// </summary>
    public static Dictionary<string, Bitmap> mapIcon => _mapIcon ??= new Dictionary<string, Bitmap>
    {
        ["Default"] = new Bitmap(AssetLoader.Open(new Uri("avares://SELSAVIA-UI/Assets/logo.png"))),
    };

    /// <summary>What a start argument or deep link asks the program to do.</summary>
    public enum StartAction
    {
        IMPORT,
        IMPORTPROFILE = IMPORT,
        IMPORTCONTACT,
        IMPORTCERTIFICAT,
        REGISTERORGANIZATION,
        GOLDENURL,
        PAIR,
        CRYPTFOR
    }

    public enum SETTING
    {
        SETTINGSFILE,
        DOWNDIR
    }

    public enum LOCALIZATION
    {
        NONE
    }

    public enum PIPENAME
    {
        CYDCLIPIPE
    }

    /// <summary>First argument of a command line: which kind of request the rest is.</summary>
    public enum COMMANDS
    {
        Deeplink,
        ContextMenu,
        OpenFiles
    }

    public enum GENERAL
    {
        CPOINT,
        VIDE
    }

    /// <summary>Resource keys of the messages shown for a start request that fails.</summary>
    public static class UI
    {
        public const string ErreurFichierNonDecryptable = "ErreurFichierNonDecryptable";
        public const string ErreurDeepLink = "ErreurDeepLink";
    }

    public static string GetCode(this SETTING value) => value switch
    {
        SETTING.SETTINGSFILE => "settings.json",
        SETTING.DOWNDIR => "Downloads",
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };

    public static string GetCode(this LOCALIZATION value) => value switch
    {
        LOCALIZATION.NONE => "none",
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };

    public static string GetCode(this PIPENAME value) => value switch
    {
        PIPENAME.CYDCLIPIPE => "CYDCLIPIPE",
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };

    public static string GetCode(this COMMANDS value) => value switch
    {
        COMMANDS.Deeplink => "scheme",
        COMMANDS.ContextMenu => "contextmenu",
        COMMANDS.OpenFiles => "openfile",
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };

    public static string GetCode(this GENERAL value) => value switch
    {
        GENERAL.CPOINT => ".",
        GENERAL.VIDE => "",
        _ => throw new ArgumentOutOfRangeException(nameof(value))
    };
}

/// <summary>
/// Reads a deep link, "[scheme://]ACTION[/ or ?]payload", into its start action and payload. The
/// action is matched without regard to case; an unknown action gives null and the whole text.
/// </summary>
public static class StartActionParser
{
    public static (Constants.StartAction?, string) ParseStartAction(string link)
    {
        if (string.IsNullOrWhiteSpace(link))
            return (null, link);
        string text = link.Trim();
        int scheme = text.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0)
            text = text[(scheme + 3)..];
        int end = text.IndexOfAny(new[] { '/', '?' });
        string name = end < 0 ? text : text[..end];
        string payload = end < 0 ? string.Empty : text[(end + 1)..];
        return Enum.TryParse(name, true, out Constants.StartAction action) ? (action, payload) : (null, link);
    }
}
