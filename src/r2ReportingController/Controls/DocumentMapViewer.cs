/*
 * Shows the fields of the reporting system's document map as a tree that stays fully expanded, and
 * moves the document to a field when its node is clicked. Each field is nested under the node
 * whose key matches its ParentID. Assigning Wp unhooks FieldRemoved from the old map, forces a
 * reload through the visibility handler, and hooks the new map; each removal rebuilds the tree.
 * After a reload, nodes are sorted by document area and then by each field's start position, which
 * the comparer caches for up to one second. Subscribers get FieldSelected after a click and the
 * static DocumentMapViewerLoaded after each reload.
 */
using Infragistics.Shared;
using Infragistics.Win.UltraWinTree;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Event_Handlers;
using Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using r2Common.Fields;
using Velneto.RISr2.r2Common.Utils;
using WordProxyInf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace r2ReportingController.Controls
{
  public class DocumentMapViewer : UserControl, IComponents
  {
    public delegate void FieldEventHandler(object sender, Field field);

    /// <summary>
    /// Orders nodes whose Tags are Fields: a lower DocumentArea comes first, and within one area
    /// the lower start position comes first; any exception, such as a Tag that is not a Field,
    /// makes the pair compare equal.
    /// </summary>
    private class FieldComparer : IComparer, IDisposable
    {
      /// <summary>
      /// Static, so all comparer instances share it; keyed by field Id, so each field's position is
      /// asked of the reporting system once per cache window.
      /// </summary>
      private static Dictionary<string, int> mPrevFieldPosLookup = null;

      private static DateTime mPrevFieldPosLookupUpdated = DateTime.MinValue;

      private IReportingSystem _Wp = null;

      public FieldComparer(IReportingSystem aWp)
      {
        _Wp = aWp;
      }

      private static int getFieldPos(IReportingSystem wp, Field f)
      {
        // Example: the first call sees a span from DateTime.MinValue and builds a fresh map at
        // time t; calls before t+1s reuse cached positions, and a call at t+1.2s discards them
        // all.
        TimeSpan ts = DateTime.Now.Subtract(mPrevFieldPosLookupUpdated);
        if (ts.TotalMilliseconds > 1000.0)
        {
          mPrevFieldPosLookupUpdated = DateTime.Now;
          mPrevFieldPosLookup = new Dictionary<string, int>();
        }
        if (!mPrevFieldPosLookup.ContainsKey(f.Id))
        {
          int pos = wp.GetStartPositionOfField(f);
          mPrevFieldPosLookup[f.Id] = pos;
        }
        return mPrevFieldPosLookup[f.Id];
      }

      public int Compare(object x, object y)
      {
        try
        {
          Field fx = (Field)((UltraTreeNode)x).Tag;
          Field fy = (Field)((UltraTreeNode)y).Tag;
          if (fx.DocumentArea == fy.DocumentArea)
          {
            int xPos = getFieldPos(_Wp, fx);
            int yPos = getFieldPos(_Wp, fy);
            if (xPos > yPos)
            {
              return 1;
            }
            if (xPos < yPos)
            {
              return -1;
            }
            return 0;
          }
          // Different areas are ordered by area value alone, so a field in area 1 precedes one in
          // area 2 whatever their positions.
          if (fx.DocumentArea < fy.DocumentArea)
          {
            return -1;
          }
          return 1;
        }
        catch
        {
          return 0;
        }
      }

      public void Dispose()
      {
        _Wp = null;
      }
    }

    private UltraTree tvFieldList;
    private ImageList imglFieldTree;
    private IReportingSystem _Wp = null;
    private bool _ShowOnlyEditableFields = false;
    private bool _pendingLoadJumpPoints = false;

    private IContainer components = null;

    public IReportingSystem Wp
    {
      get
      {
        return this._Wp;
      }
      set
      {
        PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " DocumentMapViewer Wp started");
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        try
        {
          // The old map's handler is removed before the reference changes, so removals in the
          // previous document stop reloading this tree.
          if (_Wp != null)
          {
            EventHelper.UnRegisterEvent(_Wp.DocumentMap, "FieldRemoved", new StringEventHandler(DocumentMap_FieldRemoved));
          }
          _Wp = value;
          // Null EventArgs makes the visibility handler reload and sort at once, even while
          // hidden; with a null value it does nothing and the flag stays set.
          _pendingLoadJumpPoints = true;
          DocumentMapViewer_VisibleChanged(this, null);
          // Checked after the reload, because LoadJumpPoints creates a DocumentMap when none
          // exists, and that new map gets hooked here too.
          if (_Wp != null && _Wp.DocumentMap != null)
          {
            EventHelper.RegisterEvent(_Wp.DocumentMap, "FieldRemoved", new StringEventHandler(DocumentMap_FieldRemoved));
          }
        }
        finally
        {
          PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " DocumentMapViewer Wp finished and took: " + stopWatch.ElapsedMilliseconds);
          stopWatch.Stop();
          stopWatch = null;
        }
      }
    }

    public event FieldEventHandler FieldSelected;

    public static event FieldEventHandler DocumentMapViewerLoaded;

    /// <summary>
    /// If the first root is the "Addendum" field, the jump goes to its first child when it has
    /// children; an Addendum without children is itself the first input.
    /// </summary>
    public void MoveToFirstUserInputField(bool aConsiderJumpFields)
    {
      // An empty tree leaves the document where it is.
      if (tvFieldList.Nodes.Count > 0)
      {
        Field fieldFirst = tvFieldList.Nodes[0].Tag as Field;
        if (fieldFirst.Name == "Addendum")
        {
          if (tvFieldList.Nodes[0].HasNodes)
          {
            fieldFirst = (tvFieldList.Nodes[0].Nodes[0].Tag as Field);
          }
        }
        NavigateToField(fieldFirst);
      }
    }

    /// <summary>
    /// The tree is rebuilt from the map first; the removal by key then only acts if a root node
    /// with that Id still exists.
    /// </summary>
    private void DocumentMap_FieldRemoved(string e)
    {
       LoadJumpPoints();
      if (e != null)
      {
        if (tvFieldList.Nodes.Exists(e))
        {
          tvFieldList.Nodes[e].Remove();
        }
      }
    }

    public UltraTreeNode ActiveNode
    {
      get
      {
        return tvFieldList.ActiveNode;
      }
    }

    public bool ShowOnlyEditableFields
    {
      get
      {
        return _ShowOnlyEditableFields;
      }
      set
      {
        _ShowOnlyEditableFields = value;
      }
    }

    public Color SelectedNodeColor
    {
      set
      {
        tvFieldList.Override.ActiveNodeAppearance.BackColor = value;
        tvFieldList.Override.SelectedNodeAppearance.BackColor = value;
      }
    }

    public DocumentMapViewer()
    {
      InitializeComponent();
    }

    public void Reset()
    {
      // Dropping Wp also unhooks FieldRemoved, and removing the comparer releases its reference to
      // the old reporting system.
      ReflectionHelper.ClearControlsWithDispose(tvFieldList.Nodes);
      Wp = null;
      tvFieldList.Override.SortComparer = null;
      tvFieldList.Override.Sort = SortType.None;
    }

    public void ResetSelectedNodeColor()
    {
      tvFieldList.Override.ActiveNodeAppearance.BackColor = Color.FromKnownColor(KnownColor.Highlight);
      tvFieldList.Override.SelectedNodeAppearance.BackColor = Color.FromKnownColor(KnownColor.Highlight);
    }

    public void LoadJumpPoints()
    {
      PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " DocumentMapViewer LoadJumpPoints started");
      Stopwatch stopWatch = new Stopwatch();
      stopWatch.Start();
      try
      {
        // Runs itself synchronously on the UI thread and returns, so the rest only executes there.
        if (InvokeRequired)
        {
          Invoke(new LoadJumpPointsDelegate(LoadJumpPoints));
          return;
        }
        ResetSelectedNodeColor();
        if (_Wp != null)
        {
          ReflectionHelper.ClearControlsWithDispose(tvFieldList.Nodes);
          if (_Wp.DocumentMap == null) _Wp.DocumentMap = new DocumentMap();
          List<Field> fields = _ShowOnlyEditableFields ? _Wp.DocumentMap.AllEditableFields : _Wp.DocumentMap.Fields;
          foreach (Field field in fields)
          {
            // GetNodeByKey only finds nodes added earlier in this loop, so a child listed before
            // its parent, or whose parent is filtered out, becomes a root.
            if (string.IsNullOrEmpty(field.ParentID))
              tvFieldList.Nodes.Add(CreateNodeForField(field));
            else
            {
              UltraTreeNode parent = tvFieldList.GetNodeByKey(field.ParentID);
              if (parent == null)
              {
                tvFieldList.Nodes.Add(CreateNodeForField(field));
              }
              else
              {
                parent.Nodes.Add(CreateNodeForField(field));
              }
            }
          }
          tvFieldList.ExpandAll();
        }
      }
      finally
      {
        PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " DocumentMapViewer LoadJumpPoints finished and took: " + stopWatch.ElapsedMilliseconds);
        stopWatch.Stop();
        stopWatch = null;
      }
    }

    private UltraTreeNode CreateNodeForField(Field aField)
    {
      // The key is the field Id, which parent lookup and FieldRemoved depend on.
      UltraTreeNode retVal = new UltraTreeNode(aField.Id, aField.Name);
      retVal.Tag = aField;
      if (aField is JumpPointField && ((JumpPointField)aField).VoiceEnabled)
        retVal.RightImages.Add(imglFieldTree.Images["VoiceEnabled"]);
      
      // Exact type names are compared, so a subclass of these types gets no left image.
      if (aField.GetType().Name == typeof(UserInputField).Name)
      {
        retVal.LeftImages.Add(imglFieldTree.Images["UserInput1"]);
      }
      else if (aField.GetType().Name == typeof(JumpPointField).Name)
      {
        retVal.LeftImages.Add(imglFieldTree.Images["JumpPoint"]);
      }
      else if (aField.GetType().Name == typeof(DataField).Name)
      {
        retVal.LeftImages.Add(imglFieldTree.Images["Data"]);
      }
      else if (aField.GetType().Name == typeof(InternalField).Name)
      {
        retVal.LeftImages.Add(imglFieldTree.Images["System"]);
      }
      return retVal;
    }

    /// <summary>
    /// A failed move is taken to mean the field is gone: the user is told, the field is deleted
    /// from the map and the tree reloaded; ReDraw runs either way. A null field only reloads.
    /// </summary>
    private void NavigateToField(Field aField)
    {
      if (aField != null)
      {
        try
        {
          _Wp.MoveToField(aField);
        }
        catch
        {
          MessageBox.Show("Field no longer exists in document. Field will be removed.", "Field does not exist", MessageBoxButtons.OK);
          _Wp.DocumentMap.DeleteField(aField);
          LoadJumpPoints();
        }
        _Wp.ReDraw();
      }
      else
      {
        LoadJumpPoints();
      }
    }

    private void tvFieldList_BeforeCollapse(object sender, CancelableNodeEventArgs e)
    {
      // Cancelling every collapse, together with ExpandAll, keeps all nodes shown.
      e.Cancel = true;
    }

    private void tvFieldList_Click(object sender, EventArgs e)
    {
      // The hit test only confirms a node is under the pointer; the field comes from ActiveNode,
      // and navigation happens before FieldSelected is raised.
      UltraTreeNode node = tvFieldList.GetNodeFromPoint(((MouseEventArgs)e).Location);
      if (node != null)
      {
        Field field = (Field)tvFieldList.ActiveNode.Tag;
        NavigateToField(field);
        if (this.FieldSelected != null)
          this.FieldSelected(this, field);
      }
    }

    private void DocumentMapViewer_VisibleChanged(object sender, EventArgs e)
    {
      // Null EventArgs marks a call from the Wp setter; real visibility changes reload only when
      // the control is visible and a reload is pending.
      if (e == null || (Visible && _pendingLoadJumpPoints))
      { 
        if (_Wp != null)
        {
          // The sort is applied after loading so the new nodes get ordered; the pending flag is
          // cleared only if all steps succeed.
          tvFieldList.BeginUpdate();
          try
          {
            ReflectionHelper.ClearControlsWithDispose(tvFieldList.Nodes);
            LoadJumpPoints();
            tvFieldList.Override.SortComparer = new FieldComparer(_Wp);
            tvFieldList.Override.Sort = SortType.Ascending;
            _pendingLoadJumpPoints = false;
          }
          finally
          {
            tvFieldList.EndUpdate();
            // Raised even if loading throws; being static, every subscriber hears every viewer,
            // with the first root's field or null for an empty tree.
            if(DocumentMapViewerLoaded != null)
              DocumentMapViewerLoaded(this, tvFieldList.Nodes.Count > 0 ? (Field)tvFieldList.Nodes[0].Tag : null);
          }
        }
      }
    }

    public IContainer Components
    {
      get
      {
        return this.components;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // Runs for both disposing values, so the map's FieldRemoved handler is always detached.
      Wp = null;
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The image keys set here are the names CreateNodeForField looks up; node clicks and collapses
    /// are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
		Infragistics.Win.UltraWinTree.Override override1 = new Infragistics.Win.UltraWinTree.Override();
		Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DocumentMapViewer));
      tvFieldList = new UltraTree();
      imglFieldTree = new ImageList(components);
      ((ISupportInitialize)tvFieldList).BeginInit();
      SuspendLayout();
      tvFieldList.Dock = DockStyle.Fill;
      tvFieldList.LeftImagesSize = new Size(12, 12);
      tvFieldList.Location = new Point(0, 0);
      tvFieldList.Name = "tvFieldList";
		appearance1.BackColor = SystemColors.Highlight;
		appearance1.ForeColor = SystemColors.ActiveCaptionText;
		override1.ActiveNodeAppearance = appearance1;
		appearance2.BackColor = SystemColors.Highlight;
		appearance2.ForeColor = SystemColors.ActiveCaptionText;
		override1.SelectedNodeAppearance = appearance2;
		override1.ShowExpansionIndicator = ShowExpansionIndicator.CheckOnExpand;
      tvFieldList.Override = override1;
      tvFieldList.RightImagesSize = new Size(12, 12);
      tvFieldList.ShowRootLines = false;
      tvFieldList.Size = new Size(182, 150);
      tvFieldList.TabIndex = 8;
      tvFieldList.BeforeCollapse += new BeforeNodeChangedEventHandler(tvFieldList_BeforeCollapse);
      tvFieldList.Click += new EventHandler(tvFieldList_Click);
      imglFieldTree.ImageStream = (ImageListStreamer)resources.GetObject("imglFieldTree.ImageStream");
      imglFieldTree.TransparentColor = Color.Transparent;
      imglFieldTree.Images.SetKeyName(0, "UserInput1");
      imglFieldTree.Images.SetKeyName(1, "UserInput2");
      imglFieldTree.Images.SetKeyName(2, "JumpPoint");
      imglFieldTree.Images.SetKeyName(3, "Data");
      imglFieldTree.Images.SetKeyName(4, "System");
      imglFieldTree.Images.SetKeyName(5, "VoiceEnabled");
      imglFieldTree.Images.SetKeyName(6, "DataImage");
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.None;
      Controls.Add(tvFieldList);
      Name = nameof(DocumentMapViewer);
      Size = new Size(182, 150);
      VisibleChanged += new EventHandler(DocumentMapViewer_VisibleChanged);
      ((ISupportInitialize)tvFieldList).EndInit();
      ResumeLayout(false);
    }
  }
}
