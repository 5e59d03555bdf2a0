/*
 * Lets the user view and change the layers of a GpsViewNET Map that the caller supplies through
 * Map1. The ListView is exposed through LV and GetLV, and nothing in this form adds items to it.
 * Each item's text is used to look up a layer by name. Checking an item enables or disables that
 * layer. The buttons clear or delete the focused item's layer, or call ActiveLayer, and each
 * action is followed by Map1.Update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Borland.Delphi;
using System.Windows.Forms;
using GpsViewNET;
namespace f_Layers
{
  [TUnitName("f_Layers")]
  public class Form_Layers : Form
  {
    public Form_Layers()
      : base()
    {
      InitializeComponent();
    }
    /// <summary>
    /// Dispose overload.
    /// </summary>
    protected override void Dispose(bool Disposing)
    {
      if (Disposing && Components != null)
        Components.Dispose();
      base.Dispose(Disposing);
    }

    private Container Components = null;
    private ListView ListView1;
    private Button Button1;
    private Label Label1;
    private Button b_NewLayer;
    private Button b_DeleteLayer;
    private Button b_ClearLayer;
    private Label l_Layer;
    private Label l_LayerInfo;

    private void InitializeComponent()
    {
      this.ListView1 = new ListView();
      this.Button1 = new Button();
      this.Label1 = new Label();
      this.b_NewLayer = new Button();
      this.b_DeleteLayer = new Button();
      this.b_ClearLayer = new Button();
      this.l_Layer = new Label();
      this.l_LayerInfo = new Label();
      Garvezo.WindowsCE.ControlHelper.SuspendLayout(this);
      // 
      // ListView1
      // 
      this.ListView1.CheckBoxes = true;
      this.ListView1.Location = new System.Drawing.Point(3, 24);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.ListView1, "ListView1");
      this.ListView1.Size = new System.Drawing.Size(160, 208);
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.ListView1, 5);
      this.ListView1.View = System.Windows.Forms.View.List;
      this.ListView1.SelectedIndexChanged += new System.EventHandler(this.ListView1_SelectedIndexChanged);
      this.ListView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ListView1_ItemCheck);
      // 
      // Button1
      // 
      this.Button1.Location = new System.Drawing.Point(164, 288);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.Button1, "Button1");
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.Button1, 0);
      this.Button1.Text = "OK";
      this.Button1.Click += new System.EventHandler(this.Button1_Click);
      // 
      // Label1
      // 
      this.Label1.Location = new System.Drawing.Point(12, 6);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.Label1, "Label1");
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.Label1, 6);
      this.Label1.Text = "Nastavení vrstev:";
      // 
      // b_NewLayer
      // 
      this.b_NewLayer.Location = new System.Drawing.Point(164, 25);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.b_NewLayer, "b_NewLayer");
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.b_NewLayer, 4);
      this.b_NewLayer.Text = "Nová";
      this.b_NewLayer.Click += new System.EventHandler(this.b_NewLayer_Click);
      // 
      // b_DeleteLayer
      // 
      this.b_DeleteLayer.Location = new System.Drawing.Point(164, 50);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.b_DeleteLayer, "b_DeleteLayer");
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.b_DeleteLayer, 3);
      this.b_DeleteLayer.Text = "Odstranit";
      this.b_DeleteLayer.Click += new System.EventHandler(this.b_DeleteLayer_Click);
      // 
      // b_ClearLayer
      // 
      this.b_ClearLayer.Location = new System.Drawing.Point(164, 78);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.b_ClearLayer, "b_ClearLayer");
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.b_ClearLayer, 2);
      this.b_ClearLayer.Text = "Vyprázdnit";
      this.b_ClearLayer.Click += new System.EventHandler(this.b_ClearLayer_Click);
      // 
      // l_Layer
      // 
      this.l_Layer.Location = new System.Drawing.Point(2, 234);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.l_Layer, "l_Layer");
      this.l_Layer.Size = new System.Drawing.Size(230, 16);
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.l_Layer, 7);
      this.l_Layer.Text = "Vrstva:";
      // 
      // l_LayerInfo
      // 
      this.l_LayerInfo.Location = new System.Drawing.Point(4, 251);
      Garvezo.WindowsCE.ControlHelper.set_Name(this.l_LayerInfo, "l_LayerInfo");
      this.l_LayerInfo.Size = new System.Drawing.Size(228, 53);
      Garvezo.WindowsCE.ControlHelper.set_TabIndex(this.l_LayerInfo, 1);
      this.l_LayerInfo.Text = "info";
      // 
      // Form_Layers
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(240, 320);
      this.Controls.Add(this.Button1);
      this.Controls.Add(this.l_LayerInfo);
      this.Controls.Add(this.b_ClearLayer);
      this.Controls.Add(this.b_DeleteLayer);
      this.Controls.Add(this.b_NewLayer);
      this.Controls.Add(this.ListView1);
      this.Controls.Add(this.Label1);
      this.Controls.Add(this.l_Layer);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MinimizeBox = false;
      Garvezo.WindowsCE.ControlHelper.set_Name(this, "Form_Layers");
      this.Text = "Vrstvy";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      Garvezo.WindowsCE.ControlHelper.ResumeLayout(this, false);
    }

    public System.Drawing.Size AutoScaleBaseSize
    {
      get
      {
        return Garvezo.WindowsCE.FormHelper.get_AutoScaleBaseSize(this);
      }
      [param: System.Runtime.InteropServices.In]
      set
      {
        Garvezo.WindowsCE.FormHelper.set_AutoScaleBaseSize(this, value);
      }
    }

    #region OnClick
    private void Button1_Click(object sender, System.EventArgs e)
    {
      Close();
    }

    private void Button2_Click(object sender, System.EventArgs e)
    {
    }

    private void ListView1_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
      GpsViewNET.Layer L;
      ListViewItem Itm;
      Itm = ListView1.Items[e.Index];
      L = Map1.Layers.GetByName(Itm.Text);
      // e.NewValue is the state after the click, so checking enables the layer and unchecking
      // disables it. A name with no matching layer shows "nil", and the map is updated in both
      // cases.
      if (L != null)
      {
        L.Enabled = (e.NewValue == CheckState.Checked);
      }
      else
      {
        MessageBox.Show("nil");
      }
      Map1.Update();
    }

    private void b_NewLayer_Click(object sender, System.EventArgs e)
    {
      // Calls ActiveLayer with the fixed name "1"; the ListView is not changed here.
      Map1.ActiveLayer("1");
    }

    private void ListView1_ItemActivate(object sender, System.EventArgs e)
    {
      ListViewItem Itm = ListView1.FocusedItem;
      if (Itm != null)
      {
        l_Layer.Text = "Vrstva: " + Itm.Text;
      }
    }

    private void b_ClearLayer_Click(object sender, System.EventArgs e)
    {
      ListViewItem Itm = ListView1.FocusedItem;
      if (Itm != null)
      {
        Map1.Layers.GetByName(Itm.Text).Clear();
        Map1.Update();
      }
    }

    private void b_DeleteLayer_Click(object sender, System.EventArgs e)
    {
      ListViewItem Itm = ListView1.FocusedItem;
      if (Itm != null)
      {
        Map1.Layers.GetByName(Itm.Text).Delete();
        // Both the map layer and its list item are removed, so the list keeps matching
        // Map1.Layers.
        ListView1.Items.Remove(Itm);
        Map1.Update();
      }
    }

    private void ListView1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      ListViewItem Itm = ListView1.FocusedItem;
      if (Itm != null)
      {
        GpsViewNET.Layer L = Map1.Layers.GetByName(Itm.Text);
        // _main cannot be cleared or deleted, EDIT can be cleared but not deleted, and any other
        // layer allows both. Only the last case updates l_Layer, and that case leaves l_LayerInfo
        // unchanged.
        if (Itm.Text == "_main")
        {
          b_DeleteLayer.Enabled = false;
          b_ClearLayer.Enabled = false;
          l_LayerInfo.Text = "Info: Systémová informační vrstva";
        }
        else if (Itm.Text == "EDIT")
        {
          b_DeleteLayer.Enabled = false;
          b_ClearLayer.Enabled = true;
          l_LayerInfo.Text = "Info: Systémová Editační vrstva ... ";
        }
        else
        {
          b_DeleteLayer.Enabled = true;
          b_ClearLayer.Enabled = true;
          l_Layer.Text = "Vrstva: " + Itm.Text;
        }
      }
    }
    #endregion// OnClick

    public ListView GetLV()
    {
      return this.ListView1;
    }
    public ListView LV
    {
      get
      {
        return GetLV();
      }
    }

    /// <summary>
    /// Must be set before any handler runs, because every handler reads Map1.
    /// </summary>
    internal GpsViewNET.Map FMap1;
    public GpsViewNET.Map Map1
    {
      get
      {
        return this.FMap1;
      }
      set
      {
        this.FMap1 = value;
      }
    }
  }
}
