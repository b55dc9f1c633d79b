using System.Collections;
using System.Windows.Forms;
using System.IO;

using Gen;

namespace DALVITIX.G2R
{
    /// <summary>
    /// Class containning basic methods for making diff mgt (modified mgt to be processed for the model update)
    /// </summary>
    abstract partial class MgtCompareBase
	{
		#region Public methods
		/// <summary>
		/// When command and sub-commands are met, 
		/// this function reads the command, set originals
		/// and revised arraylist if necessary.
		/// </summary>
		/// <param name="command">One command and sub-commands in MGT(GEN) file</param>
		/// <returns>True (normal) or False (has a problem)</returns>
		public bool ReadMGTFiles(ArrayList command)
		{
			// An empty command has nothing to read and counts as success.
			if(command.Count == 0)
				return true;

            // *COMMAND row is skipped(only its subcommands are processed)
			for(int i=1; i<command.Count; i++)
			{
				string cmd = command[i].ToString().Trim();
                if (cmd == ";" || cmd.IndexOf(";", 0)==0)   // comments are skipped
					continue;
				else if(cmd.IndexOf(";", 0)>0)	// removing strings after ";"
				{
					string delimeter = ";";
					string[] items = cmd.Split(delimeter.ToCharArray());
					cmd = items[0].ToString().Trim();
				}	
				
                                
                // A row goes to Originals while Reviseds is empty and to Reviseds once it holds
                // anything. AddToOriginals never fills Reviseds, so the state of Reviseds on entry
                // decides the target for every row.
                if(Reviseds.Count == 0)
				{
                    if (!AddToOriginals(cmd, ref Originals))
					{					    		
						// When else condition is satisfied, forward compatible error occurs
                        string lengthItem = RmgUnit.LengthUnit;
                        string forceUnit = RmgUnit.ForceUnit;

                        const string msg = "There exist some problems in opened original MGT file. OK to continue?\n";
                        string msgB = $"[{0}]File:{cmd} Unit={lengthItem}-{forceUnit}";
						var dr = MessageBox.Show(msg + msgB, m_cmdName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
						// Cancel, or a box closed without an answer (None), stops the whole read
						// with false. OK goes on with the next row.
						if(dr == DialogResult.Cancel || dr == DialogResult.None)
							return false;
					}
				}
				else
				{
                    if (!AddToReviseds(cmd, ref Reviseds))
					{
                        string lengthItem = MgtUnit.LengthUnit;
                        string forceUnit = MgtUnit.ForceUnit;

                        const string msg = "There exist some problems in opened new MGT file. OK to continue?\n";
                        string msgB = $"[{0}]File:{cmd} Unit={lengthItem}-{forceUnit}";
						var dr = MessageBox.Show(msg + msgB, m_cmdName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
						if(dr == DialogResult.Cancel || dr == DialogResult.None)
							return false;
					}
				}
			}			
			return true;
		}


		#endregion



    }
}
