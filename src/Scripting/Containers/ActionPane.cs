/*
 * Application pane stored under the action-part settings ID. It creates its links, actions and
 * common groups once, in the constructor, and exposes each one through a read-only property that
 * always returns the same instance.
 */
namespace Quest.PowerGUI.Scripting
{
    public class ActionPane : ApplicationPane
    {
        private LinksGroup m_Links;
        private ActionGroup m_Actions;
        private CommonGroup m_Common;

        public ActionPane(IViewPart main)
            : base(main, SettingsManager.ID_ACTIONPART)
        {
            m_Links = new LinksGroup();
            m_Actions = new ActionGroup();
            m_Common = new CommonGroup();       
        }

        public LinksGroup Links { get { return m_Links; } }
        public ActionGroup Actions { get { return m_Actions; } }
        public CommonGroup Commons { get { return m_Common; } }
    }   
}
