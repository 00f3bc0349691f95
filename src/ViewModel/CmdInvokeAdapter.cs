/*
 * Puts either a real script command or a local sort behind one Invoke method, and the constructor
 * used decides which. When built with a script block, Invoke sends the inputs to the shell through
 * that command, so the Shell property must be set before the first call. When built with a
 * direction flag, no shell is needed and Invoke returns a sorted copy of the inputs.
 */
using System;
using System.Management.Automation;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shared;
using System.Collections.Generic;
using System.Collections;

namespace Quest.PowerGUI.ViewModel
{
    class CmdInvokeAdapter
    {
        private MonadScriptBlock _cmd;
        private bool _bRealCmdInvoke;
        private bool _bAscending;
        private IShellPart _shell;

        public CmdInvokeAdapter(MonadScriptBlock cmd)
        {
            _cmd = cmd;
            _bRealCmdInvoke = true;
        }

        public CmdInvokeAdapter(bool bAscending)
        {
            _bAscending = bAscending;
            _bRealCmdInvoke = false;
        }

        public IList<MonadObject> Invoke(IList<MonadObject> inputObjects)
        {
            if (_bRealCmdInvoke)
            {
                return _shell.Invoke(_cmd, inputObjects);
            }

            var lst = new List<MonadObject>(inputObjects);
            // The sort compares each object's first cached type entry, and multiplying by -1
            // reverses the order: entries "A" and "B" compare as -1 when ascending and +1 when
            // descending. The caller's list is left untouched because only the copy is sorted.
            lst.Sort((MonadObject left, MonadObject right) => { return (_bAscending ? 1 : -1)*left.CachedObjectType[0].CompareTo(right.CachedObjectType[0]);} );
            return lst;            
        }

        public IShellPart Shell
        {
            set { _shell = value; }
        }
    }
}
