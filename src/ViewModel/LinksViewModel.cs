using System.Collections.Generic;
using Quest.PowerGUI.Engine.Shell;
using System.Drawing;
using Quest.PowerGUI.Engine.Shared.CustomIcon;
using Quest.PowerGUI.Engine.Shared;
using System.ComponentModel;

namespace Quest.PowerGUI.ViewModel
{
    public class LinksViewModel
    {
        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public LinksViewModel()
        {
            _links = new List<NodeScriptItem>();
        }

        #endregion
        #region Delegates
        public delegate void ClearLinksEventHandler();
        public delegate void RefreshLinksEventHandler();
        public delegate void ChangeLinksEventHandler(NodeScriptItem referenceItem, string propertyName);
        public delegate void UpdateLinkEventHandler(UpdateLinkInfo up);
        public delegate void ImageForPromptEventHandler(Image promptImage);
        public delegate NodeScriptItem GetNodeScriptLinkEventHandler(int pos);
        public delegate void RemoveLinkEventHandler(int pos);
        public delegate void ExecuteSubLinkEventHandler(NodeScriptItem item, bool isLast);
        public delegate void ExecuteLinkEventHandler(NodeScriptItem item, int pos);
        #endregion
        #region Events
        public event ClearLinksEventHandler ClearLinksEvent;
        public event RefreshLinksEventHandler RefreshLinksEvent;
        public event ChangeLinksEventHandler ChangeLinksEvent;
        public event UpdateLinkEventHandler UpdateLinkEvent;
        public event ImageForPromptEventHandler ImageForPromptEvent;
        public event GetNodeScriptLinkEventHandler GetNodeScriptLinkEvent;
        public event RemoveLinkEventHandler RemoveLinkEvent;
        public event ExecuteSubLinkEventHandler ExecuteSubLinkEvent;
        public event ExecuteLinkEventHandler ExecuteLinkEvent;
        #endregion


        private List<NodeScriptItem> _links;
        /// <summary>
        /// Prompt links
        /// </summary>
        public IList<NodeScriptItem> Links
        {
            get { return _links; }
            set
            {
                //inform the UI to clear itself now
                if (ClearLinksEvent != null)
                    ClearLinksEvent();

                UnsubsribeLinks();
                // Setting null leaves the list null and raises no RefreshLinksEvent.
                _links = null;
                if (value != null)
                {
                    // The items are copied into a new list, so later changes to the caller's
                    // collection are not seen here.
                    _links = new List<NodeScriptItem>();
                    _links.AddRange(value);

                    SubscribeDataSource();
                    //inform the UI to refresh itself now
                    if (RefreshLinksEvent != null)
                    {
                        RefreshLinksEvent();
                    }
                }
            }
        }

        #region Methods
        private void SubscribeDataSource()
        {
            if (_links == null)
                return;

            foreach (NodeScriptItem nsi in _links)
            {
                nsi.PropertyChanged += new PropertyChangedEventHandler(nsi_PropertyChanged);
            }
        }

        private void UnsubsribeLinks()
        {
            if (_links == null)
                return;

            foreach (NodeScriptItem nsi in _links)
            {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method.
                nsi.PropertyChanged -= new PropertyChangedEventHandler(nsi_PropertyChanged);
            }
        }

        private void nsi_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ResultView and ChartPresetID changes reach ChangeLinksEvent; every other
            // property is ignored.
            if (!(e.PropertyName == "ResultView" || e.PropertyName == "ChartPresetID"))
                return;

            if (ChangeLinksEvent != null)
                ChangeLinksEvent((NodeScriptItem)sender, e.PropertyName);
        }



        /// <summary>
        /// Informs the UI that the related items of the link have to be updated.
        /// </summary>
        /// <param name="up">Used to update all the related NodeScriptItems at once.</param>
        public void UpdateLinks(UpdateLinkInfo up)
        {
            if (UpdateLinkEvent != null)
                UpdateLinkEvent(up);
        }

        /// <summary>
        /// Add new ItemScriptNode to prompt result links
        /// </summary>
        /// <param name="item">New NodeScript to insert</param>
        /// <param name="pos">Current position</param>
        public void ExecuteSubLink(NodeScriptItem item, int pos)
        {
            // isLast is computed before RemoveItems shortens the list.
            bool isLast = (pos == Links.Count - 1);

            // fire even for indicate image of prompt
            Image promptImage = null;
            if ((item != null) && (item.Icon != null)) promptImage = item.Icon.ToBitmap(IconSize.Medium);
            if (ImageForPromptEvent != null) ImageForPromptEvent(promptImage);
            // copy input from existent previous item (we can't copy in ViewModel because this old item doesn't exist anymore (because it will be deleted))
            if ((!isLast) && (GetNodeScriptLinkEvent != null)) item.Input = GetNodeScriptLinkEvent(pos + 1).Input;
            // reset the results
            RemoveItems(pos);
            // add the next item
            Links.Add(item);
            // The added item is subscribed here because the Links setter is not involved, so it
            // would otherwise miss ResultView and ChartPresetID changes.
            item.PropertyChanged += new PropertyChangedEventHandler(nsi_PropertyChanged);
            if (ExecuteSubLinkEvent != null)
                ExecuteSubLinkEvent(item, isLast);
        }

        /// <summary>
        /// Execute NodeScriptLink Event
        /// </summary>
        /// <param name="item"></param>
        /// <param name="pos"></param>
        public void ExecuteLink(NodeScriptItem item, int pos)
        {
            // Here later links are dropped before the image event, while ExecuteSubLink sends the
            // image first.
            RemoveItems(pos);
            // fire even for indicate image of prompt
            Image promptImage = null;
            if ((item != null) && (item.Icon != null)) promptImage = item.Icon.ToBitmap(IconSize.Medium);
            if (ImageForPromptEvent != null) ImageForPromptEvent(promptImage);
            if (ExecuteLinkEvent != null)
                ExecuteLinkEvent(item, pos);
        }

        /// <summary>
        /// Removes items from 'links' that were added (after) link at the specified position 'pos'
        /// </summary>
        /// <param name="pos">Position of link</param>
        private void RemoveItems(int pos)
        {
            // A negative pos removes nothing. With 5 links and pos 1, the items at 2, 3 and 4 are
            // removed one at a time, always at pos + 1, leaving 2.
            if (pos > -1)
            {
                while (pos < (Links.Count - 1))
                {
                    // The UI is told before the item leaves Links, so it still exists at pos + 1
                    // when handlers run.
                    if (RemoveLinkEvent != null)
                        RemoveLinkEvent(pos + 1);
                    Links[pos + 1].PropertyChanged -= new PropertyChangedEventHandler(nsi_PropertyChanged);
                    Links.RemoveAt(pos + 1);
                }
            }
        }

        /// <summary>
        /// Copies the result view of the reference item to the provided nsi
        /// when both items have the same ID but are different instances.
        /// </summary>
        /// <param name="nsi">the linked NodeScriptItem.</param>
        /// <param name="referenceItem">the NodeScriptItem from which stems the change of the property.</param>
        /// <param name="propertyName">the name of the changed property, e.g. ChartPresetID.</param>
        public void ChangeLinkProperty(NodeScriptItem nsi, NodeScriptItem referenceItem, string propertyName)
        {
            if ((nsi == null) || (referenceItem == null))
                return;
            if (nsi.ID != referenceItem.ID)
                return;

            // Copying to the same instance is skipped; only a different instance with the same ID
            // is updated.
            if (propertyName == "ResultView" && !object.ReferenceEquals(nsi, referenceItem))
            {
                nsi.ResultView = referenceItem.ResultView;
            }
            else if (propertyName == "ChartPresetID" && !object.ReferenceEquals(nsi, referenceItem))
            {
                nsi.ChartPresetID = referenceItem.ChartPresetID;
            }
        }
        #endregion

    }
}
