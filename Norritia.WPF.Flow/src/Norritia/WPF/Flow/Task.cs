/*
 * Base of the undo records: each holds the diagram, the item and an action code, and subclasses
 * override Undo and Redo, which do nothing here. GetEffectiveCode reports the group's action when
 * GroupCode is set, and the task's own Code otherwise.
 */
using System;
using System.Runtime.CompilerServices;

namespace Norritia.WPF.Flow
{
    public abstract class Task
    {
        private AddFlow addFlow;
        private Item item;
        private Action groupCode;
        private int group;
        private Action code;

        /// <summary>
        /// A new task belongs to group 0, and both codes start as Action.None until a subclass sets
        /// Code.
        /// </summary>
        public Task()
        {
            this.Group = 0;
            this.GroupCode = Action.None;
            this.Code = Action.None;
        }

        public virtual void Redo()
        {
        }

        public virtual void Undo()
        {
        }

        internal AddFlow AddFlow
        {
            get
            {
                return this.addFlow;
            }
            set
            {
                this.addFlow = value;
            }
        }

        internal Item Item
        {
            get
            {
                return this.item;
            }
            set
            {
                this.item = value;
            }
        }

        internal Action GroupCode
        {
            get
            {
                return this.groupCode;
            }
            set
            {
                this.groupCode = value;
            }
        }

        internal int Group
        {
            get
            {
                return this.group;
            }
            set
            {
                this.group = value;
            }
        }

        public Action Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }

        /// <summary>
        /// Example: a task with Code NodeAdd and GroupCode None reports NodeAdd, but once GroupCode
        /// holds another action, that action is reported.
        /// </summary>
        internal Action GetEffectiveCode()
        {
            if (this.GroupCode == Action.None)
            {
                return this.Code;
            }
            return this.GroupCode;
        }
    }
}
