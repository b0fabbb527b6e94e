using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;
using WordProxyInf;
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

    /// <summary>Sets the value of the named setting, permission or preference (aElement) in the copy and loads it again.</summary>
    public static void SetSetting(string aElement, string aName, string aValue)
    {
        XDocument settings = XDocument.Load(Config.FilePath);
        settings.Root.Descendants(aElement).Single(e => (string)e.Attribute("name") == aName).SetAttributeValue("value", aValue);
        settings.Save(Config.FilePath);
        SystemConfiguration.Load(Config.FilePath);
    }

    /// <summary>
    /// Opens the sample exam (changed by aChange) as the host does: its recorder on R{alias}.wav and its
    /// report on R{alias}.doc in the temporary folder, registered and made the director's active document.
    /// </summary>
    public static RISContext OpenSampleExam(ReportingDirector.ReportingMode aMode, out SoundRecorder aRecorder, out IReportingSystem aReport, Action<DataSetContainer> aChange = null)
    {
        ReportingDirector director = ReportingDirector.getInstance();
        string file = Config.TempStoragePath + "R";
        RISContext context = SampleExam();
        aChange?.Invoke(context.DSC);
        string alias = context.DSC.ppsDetail.PPS[0].PPS_KEY.ToString();
        aRecorder = new SoundRecorder(director.ProvideRecordingSystem(context.DSC, aMode));
        aRecorder.open(file + alias + ".wav", alias);
        aReport = director.ProvideReportingSystem(context.DSC.reportDetail);
        aReport.Open(file + alias + ".doc", null, "");
        director.RegisterNewReportingFile(aReport.FileName, alias);
        director.SetActiveDocument(alias, aRecorder, aReport, context);
        return context;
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

/// <summary>Records the director's public static events (or only those named) as "Name" or "Name(args)" until disposed.</summary>
sealed class DirectorEvents : IDisposable
{
    private readonly List<string> mRaised = new List<string>();
    private readonly List<Action> mRemove = new List<Action>();

    public DirectorEvents(params string[] aOnly)
    {
        MethodInfo add = typeof(DirectorEvents).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (EventInfo e in typeof(ReportingDirector).GetEvents(BindingFlags.Public | BindingFlags.Static).Where(e => aOnly.Length == 0 || aOnly.Contains(e.Name)))
        {
            ParameterExpression[] ps = e.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Delegate d = Expression.Lambda(e.EventHandlerType, Expression.Call(Expression.Constant(this), add, Expression.Constant(e.Name),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))))), ps).Compile();
            e.AddEventHandler(null, d);
            mRemove.Add(() => e.RemoveEventHandler(null, d));
        }
    }

    private void Add(string aName, object[] aArgs)
    {
        IEnumerable<object> args = aArgs.Where(a => a is string || a is string[] || a is int).SelectMany(a => a as string[] ?? new[] { a });
        lock (mRaised) mRaised.Add(args.Any() ? aName + "(" + string.Join(",", args) + ")" : aName);
    }

    /// <summary>The events raised so far (other than the director's own set-up signal).</summary>
    public string[] Raised
    {
        get { lock (mRaised) return mRaised.Where(r => r != "SetReportingControlEvent").ToArray(); }
    }

    public void Clear()
    {
        lock (mRaised) mRaised.Clear();
    }

    public void Dispose()
    {
        mRemove.ForEach(r => r());
    }
}
