using System;
using System.IO;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;
using Xunit;

// The library keeps singletons (director, helper panel, data store, settings): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test helper: a temporary copy of the shipped settings and sample data, loaded as the settings.</summary>
static class TestHost
{
    public static string Folder { get; private set; }

    /// <summary>Loads a fresh copy of the shipped settings and sample data; a test may change the copy.</summary>
    public static SystemConfiguration Reset()
    {
        string source = AppDomain.CurrentDomain.BaseDirectory;
        Folder = Path.Combine(Path.GetTempPath(), "ris-tests-" + Guid.NewGuid().ToString("N"));
        CopyFolder(Path.Combine(source, "Data"), Path.Combine(Folder, "Data"));
        File.Copy(Path.Combine(source, SystemConfiguration.SettingFileName), Path.Combine(Folder, SystemConfiguration.SettingFileName));
        return SystemConfiguration.Load(Path.Combine(Folder, SystemConfiguration.SettingFileName));
    }

    public static SystemConfiguration Config
    {
        get { return (SystemConfiguration)GUIConfiguration.getInstance(); }
    }

    /// <summary>The sample exam of the data folder, as the host builds it.</summary>
    public static RISContext SampleExam()
    {
        return new RISContext(DataSetContainer.Load(Config.DataFolder + "Exam"));
    }

    static void CopyFolder(string aFrom, string aTo)
    {
        Directory.CreateDirectory(aTo);
        foreach (string file in Directory.GetFiles(aFrom))
            File.Copy(file, Path.Combine(aTo, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(aFrom))
            CopyFolder(dir, Path.Combine(aTo, Path.GetFileName(dir)));
    }
}
