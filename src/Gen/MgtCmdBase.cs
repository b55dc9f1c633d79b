/*
 * Base for a command generator that holds a command's name, comment and description. Subclasses
 * gather their data in Convert and append their text to a shared StringBuilder in writeCmd.
 */
using System.Text;

namespace Gen
{
    public abstract class MgtCmdBase
    {
        protected string m_cmdName;
        protected string m_cmdComment;
        protected string m_cmdDesc;

        public string CommandName { get { return m_cmdName; } set { m_cmdName = value; } }
        public string CommandComment { get { return m_cmdComment; } set { m_cmdComment = value; } }
        public string CommandDescription { get { return m_cmdDesc; } set { m_cmdDesc = value; } }

        /// <summary>
        /// get All command text
        /// </summary>        
        public abstract void writeCmd(ref StringBuilder sb);
        public abstract void Convert();

        /// <summary>
        /// Stores the three header values as given, with no checks, so null or empty values reach
        /// the subclass output unchanged.
        /// </summary>
        protected MgtCmdBase(string cmdName, string cmdComment, string cmdDesc)
        {
            m_cmdName = cmdName;
            m_cmdComment = cmdComment;
            m_cmdDesc = cmdDesc;
        }
    }
}
