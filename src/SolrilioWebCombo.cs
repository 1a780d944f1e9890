/*
 * Renders a combo box as a server control made of four parts: a hidden input holding the selected
 * value, a text box holding the shown text, a drop-down image whose click passes the data settings
 * to a client-side script, and an empty list container. Value, Text and the data settings live in
 * ViewState, while size, read-only and postback flags are plain fields. A per-request counter in
 * HttpContext.Items is seeded in OnLoad and drawn from in CreateChildControls, which gives each
 * combo its own stacking order. On postback the posted fields update Text and Value, and a changed
 * value raises ValueChanged.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;


namespace CydeTix
{
    /// <summary>
    /// Render turns this value into the script's realtimeUpdate flag by lowercasing its name, so
    /// True becomes the JavaScript literal true and False becomes false.
    /// </summary>
    public enum eRealtimeUpdate { True, False };

    /// <summary>
    /// ValueChanged is raised only through the IPostBackDataHandler path, after LoadPostData
    /// reports that the posted value differs from the stored one.
    /// </summary>
    [DefaultProperty("Value"), ToolboxData("<{0}:SolrilioWebCombo runat=server></{0}:SolrilioWebCombo>"), DefaultEvent("ValueChanged")]
    public class SolrilioWebCombo : Control, IPostBackDataHandler
    {
        /// <summary>
        /// These defaults apply only when the request's counter is missing at CreateChildControls.
        /// </summary>
        int z_indexBox = 999;
        int z_indexList = 998;
        /// <summary>
        /// Height, Width, TextReadOnly and AutoPostBack are plain fields, not ViewState entries, so
        /// a value set from code holds only for the current request.
        /// </summary>
        Unit _height = Unit.Pixel(150);
        Unit _width = Unit.Pixel(200);
        bool _textReadOnly=true;
        bool _autoPostBack=false;

        [Bindable(true),
        Category("WebCombo"),
        DefaultValue(""),
        Localizable(true), 
        
        Description("选择值")]
        public string Value
        {
            get
            {
                // A missing ViewState entry reads as empty, so Value and Text are never null to
                // callers. The other string properties follow the same pattern with their own
                // defaults.
                String s = (String)ViewState["Value"];
                return ((s == null) ? String.Empty : s);
            }

            set
            {
                ViewState["Value"] = value;
            }
        }

        [Bindable(true),
        Category("WebCombo"),
        Localizable(true),
        
        Description("选择文字")]
        public string Text
        {
            get
            {
                String s = (String)ViewState["Text"];
                return ((s == null) ? String.Empty : s);
            }

            set
            {
                ViewState["Text"] = value;
            }
        }

        [DefaultValue(typeof(Unit), "150px"), Category("WebCombo")]
        public Unit Height
        {
            get
            {
                return _height;
            }

            set
            {
                _height = value;
            }
        }

        [DefaultValue(typeof(Unit), "200px"), Category("WebCombo")]
        public Unit Width
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
            }
        }

        [
        Description("ashx文件地址或Ajax获取数据文件地址"), Category("WebCombo")]
        public string HandleUrl
        {
            get
            {
                string s = ((string)ViewState["HandleUrl"]);
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["HandleUrl"] = value;
            }
        }


       [ 
        Description("选项文字字段名"), Category("WebCombo")]
        public string DataTextField
        {
            get
            {
                string s = ((string)ViewState["DataTextField"]);
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["DataTextField"] = value;
            }
        }

        [
        Description("选项值字段名"), Category("WebCombo")]
        public string DataValueField
        {
            get
            {
                string s = ((string)ViewState["DataValueField"]);
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["DataValueField"] = value;
            }
        }
        [Category("WebCombo"), Description("每次滚动显示数据行数")]
        public string RowRange
        {
            get
            {
                string s = ((string)ViewState["RowRange"]);
                // The text is written unquoted into the script's size option, so it must be a
                // valid JavaScript number. With nothing set, 30 is used.
                return ((s == null) ? "30" : s);
            }
            set
            {
                ViewState["RowRange"] = value;
            }
        }
       
        [ 
        Description("是否每次下拉时更新下拉列表"), Category("WebCombo")]
        public eRealtimeUpdate RealtimeUpdate
        {
            get
            {
                return (ViewState["RealtimeUpdate"] == null) ? eRealtimeUpdate.False : (eRealtimeUpdate)ViewState["RealtimeUpdate"];
            }
            set
            {
                ViewState["RealtimeUpdate"] = value;
            }
        }
 
        [Browsable(false), 
        Description("ajax参数字符串"), Category("WebCombo")]
        public string Parameter
        {
            get
            {
                string s = ((string)ViewState["Parameter"]);
                // Written unquoted into the script's params option, so it must be a JavaScript
                // expression. The default '' is an empty JavaScript string.
                return ((s == null) ? "''" : s);
            }
            set
            {
                ViewState["Parameter"] = value;
            }
        }
       
        [Browsable(false),
        Description("选项是否可编辑"), Category("WebCombo")]
        public bool TextReadOnly
        {
            get
            {
                return _textReadOnly;
            }
            set
            {
                _textReadOnly = value;
            }
        }
       
    
        
        [Category("WebCombo")]
        public bool AutoPostBack
        {
            get
            {
                return _autoPostBack;
            }
            set
            {
                _autoPostBack = value;
            }
        }
        protected override void Render(HtmlTextWriter output)
        {
            // Both images are embedded resources served through WebResource URLs. The mouse
            // handlers use jQuery to show the down picture while pressed and the up picture after
            // the pointer leaves.
            string upUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "CydeTix.resource.xpblueup.gif");
            string downUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "CydeTix.resource.xpbluedn.gif");

            // Unit values are reduced to whole pixels here: a fractional value such as 150.5 is
            // truncated, and a percentage unit loses its type.
            Height = (int)Height.Value;
            // The int converts implicitly to a pixel Unit, so a 200px Width stays 200px and later
            // ToString calls give "200px".
            Width = (int)Width.Value;

            if (DesignMode) Height = 0;

            // The outer div is positioned relative so the absolutely placed image and list
            // position themselves against it. Its z-index comes from the counter.
            output.Write("<div class=\"Arainwebcombo\" style=\"position:relative; width:{0}; z-index:{1};\">", Width.ToString(),z_indexBox );

            // The hidden input is named with UniqueID so that on postback the page finds this
            // control's key in the form data and calls LoadPostData. Its id, ClientID with an _hf
            // suffix, is what the script's valueBox option selects.
            output.Write("<input type=\"hidden\" id=\"{0}_hf\" name=\"{2}\" value=\"{1}\" />", ClientID, HttpUtility.HtmlAttributeEncode(Value),UniqueID);

            output.Write("<div>");
            // The text box is 10 pixels narrower than the control, for example 190px for a 200px
            // width. It is posted under UniqueID with a _tb suffix, which LoadPostData reads back
            // into Text.
            output.Write("<input type=\"text\" id=\"{0}_tb\" value=\"{1}\" style=\"width:{2}px; padding:2px;\"" + (_textReadOnly ? " readonly=\"readonly\"" : "") + " name=\"{3}_tb\"", ClientID, HttpUtility.HtmlAttributeEncode(Text), Width.Value - 10,UniqueID);
            // With AutoPostBack on, a change in the text box posts the page back with an empty
            // argument. The event reference is already the __doPostBack call.
            if(AutoPostBack)output.Write(" onchange=\"{0};\" ",Page.ClientScript.GetPostBackEventReference(this,""));
          
            output.Write("/>");
         
            output.Write("<img src=\"" + upUrl + "\"");
            output.Write(" onmouseout=\"$(this).attr('src','" + upUrl + "')\"");
            output.Write(" onmousedown=\"$(this).attr('src','" + downUrl + "')\"");
            // The double braces are String.Format escapes for the literal braces of the script's
            // option object. The _list, _tb and _hf ids tie the list, text box and hidden input to
            // the options, while closeBox selects every list container on the page by its class.
            output.Write(" onclick=\"$(this).SolrilioWebCombo({{jsonUrl:'{0}',dataValue:'{1}',dataText:'{2}',fillBox:$('#{3}_list'),closeBox:$('.divDropDown'),textBox:$('#{4}_tb'),valueBox:$('#{5}_hf'),params:{6},size:{7},realtimeUpdate:{8}}});\"",
                HandleUrl, DataValueField, DataTextField, ClientID, ClientID, ClientID,Parameter,RowRange,RealtimeUpdate.ToString().ToLower());
            output.Write(" class=\"imgDropDown\" style=\"position:absolute;top:1px;right:3px;_margin-top:1px;\" />");

            output.Write("</div>");

            // The list is 6 pixels narrower than the control, for example 194px for 200px, and
            // stays hidden until the script shows it. It takes the lower of the two z-index values
            // so it sits just under its own box.
            output.Write("<div id=\"{0}_list\" class=\"divDropDown\" style=\"position:absolute;display:none;width:{1}px; height:{2}; z-index:{3};\">",ClientID,(Width.Value-6).ToString(),Height.ToString(),z_indexList);
            output.Write("</div>");
            output.Write("</div>");
            base.Render(output);
        }
        /// <summary>
        /// The counter is kept for the current request only and is seeded once in it, so every
        /// page starts again from 999.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {

            // Items lasts for one request, so only the first combo to load in it seeds the
            // counter. Later combos find the value and leave it.
            if (System.Web.HttpContext.Current.Items["ControlsCount"] == null)
            {
                // Stored as a string, whereas CreateChildControls writes back an int. Both forms
                // parse because every read goes through ToString.
                System.Web.HttpContext.Current.Items["ControlsCount"] = "999";
            }
            base.OnLoad(e);
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Both registrations run in PreRender, while the page header and the script
            // registrations can still change what is rendered.
            RegisterJquery();
            RegisterCss();
            base.OnPreRender(e);
        }
        /// <summary>
        /// Each combo takes two z-index values from the request's counter and lowers it by two. With
        /// a start of "999", the first control gets 999 for the box and 998 for the list, and the
        /// next gets 997 and 996. Earlier controls therefore sit above later ones.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (System.Web.HttpContext.Current.Items["ControlsCount"] != null)
            {
                z_indexBox = int.Parse(System.Web.HttpContext.Current.Items["ControlsCount"].ToString());
                z_indexList = int.Parse(System.Web.HttpContext.Current.Items["ControlsCount"].ToString()) - 1;
                System.Web.HttpContext.Current.Items["ControlsCount"] = int.Parse(System.Web.HttpContext.Current.Items["ControlsCount"].ToString()) - 2;
            }
            base.CreateChildControls();
        }
        private void RegisterCss()
        {
            string loadUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "CydeTix.resource.load.gif");
            bool exists = false;
            // Page.Header needs a head element with runat=server. The ID check stops the
            // stylesheet and loading style from being added once per combo when several are on a
            // page.
            foreach (System.Web.UI.Control control in Page.Header.Controls)
            {
                if (control.ID == "ArainwebcomboCss")
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                string cssUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "CydeTix.resource.Style.css");
                HtmlLink htmlLink = new HtmlLink();
                htmlLink.Href = cssUrl;
                htmlLink.ID = "ArainwebcomboCss";
                htmlLink.Attributes.Add("rel", "stylesheet");
                htmlLink.Attributes.Add("type", "text/css");
                Page.Header.Controls.Add(htmlLink);
                // The loading class draws the embedded load image centred. It is added only
                // together with the stylesheet, so it also appears once per page.
                Page.Header.Controls.Add(new System.Web.UI.LiteralControl("\n<style type=\"text/css\">\n.loading{ width:100%; margin:auto; background:url(" + loadUrl + ") center no-repeat; position:absolute;}\n</style>\n"));
            }
        }


        /// <summary>
        /// The jQuery and simulateddl includes are registered only once per page. The client-side
        /// SolrilioWebCombo plugin used by the drop-down image's onclick is expected to come from
        /// these scripts.
        /// </summary>
        private void RegisterJquery()
        {
            string jqueryUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "CydeTix.resource.jquery-1.4.2.min.js");
            string simulateddlUrl = Page.ClientScript.GetWebResourceUrl(GetType(), "CydeTix.resource.simulateddl.js");
            // Registration is keyed by this control's type and a name, so several combos on one
            // page share a single jQuery include and a single simulateddl include.
            bool check = Page.ClientScript.IsClientScriptIncludeRegistered(GetType(), "jquery");
            if (!check)
            {
                Page.ClientScript.RegisterClientScriptInclude(GetType(), "jquery", jqueryUrl);
            }
            check = Page.ClientScript.IsClientScriptIncludeRegistered(GetType(), "simulateddl");
            if (!check)
            {
                Page.ClientScript.RegisterClientScriptInclude(GetType(), "simulateddl", simulateddlUrl);
            }
        }

        #region IPostBackDataHandler
        public virtual bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {

            // Text is updated only if the text box was posted, so a missing field leaves it as it
            // was.
            if (postCollection[UniqueID + "_tb"] != null) Text = postCollection[UniqueID + "_tb"];

            String pvalue = Value;
            // This is the hidden input's content. It is null when the form has no field under
            // UniqueID.
            String postDataValue = postCollection[UniqueID];

            // Determine if the value should be updated.
            if ((pvalue != null) && (pvalue == null || !pvalue.Equals(postDataValue)))
            {
                // The Value getter never yields null, so the test comes down to comparing the
                // stored and posted values. For example, stored "" and posted "5" sets Value to
                // "5" and returns true, and the page later calls RaisePostDataChangedEvent. Equal
                // values return false and no event follows. A null posted value also counts as a
                // change and stores null, which then reads back as empty.
                Value = postDataValue;
                return true;
            }
            return false;
        }

        public virtual void RaisePostDataChangedEvent()
        {
            // The page calls this after all post data is loaded, and only for handlers whose
            // LoadPostData returned true.
            OnValueChanged(EventArgs.Empty);
        }
        #endregion
        #region ValueChanged
        /// <summary>
        /// Backing delegate for the explicit ValueChanged accessors. It is null while no handler is
        /// attached.
        /// </summary>
        event EventHandler valueChanged;
        public event EventHandler ValueChanged
        {
            add { this.valueChanged += value; }
            remove { this.valueChanged -= value; }
        }
        protected virtual void OnValueChanged(EventArgs e)
        {
            // The null check skips raising the event when no handler is attached.
            if (valueChanged != null)
            {
                this.valueChanged(this, e);
            }
        }
        #endregion
    }
}
