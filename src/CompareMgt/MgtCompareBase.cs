using System.Collections;
using System.Windows.Forms;
using System.IO;

using Gen;

namespace DALVITIX.G2R
{
    /// <summary>
    /// Class containning basic methods for making diff mgt (modified mgt to be processed for the model update)
    /// </summary>
    abstract class MgtCompareBase
	{
                    
		#region Fields

		protected string m_cmdName;	// especially used when calling writeToMgt().


        /// <summary>
        /// Deep coped hashtable. Wil be initialized everytiem the object is called. 
        /// As it is deep-copied, editing orginal does not affect it.
        /// </summary>
        protected Hashtable OrgDeepCopy = new Hashtable();
		
		#endregion


		#region Public Properties


		/// <summary>
		/// unit for origin mgt
		/// </summary>
        public static MgtUnit RmgUnit;


		/// <summary>
		/// unit for new mgt
		/// </summary>
        public static MgtUnit MgtUnit;


		/// <summary>
		/// If unit conversion is needed, set this member true
		/// </summary>
        public static bool UnitChanged = false;


		/// <summary>
		/// If the unit is changed, get the UnitConvFactors,
		/// otherewise this keep the revit unit factors as default values
		/// </summary>
		/// <remarks>
		/// Initialized at processing MGT_UNIT
		/// </remarks>
        public static UnitConvFactors UnitFactor;     


		#endregion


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
			if(command.Count == 0)
				return true;

            // *COMMAND row is skipped(only its subcommands are processed)
			for(int i=1; i<command.Count; i++)
			{
                var commandDataList = new ArrayList(command);
				string cmd = commandDataList[i].ToString().Trim();
                if (cmd == ";" || cmd.IndexOf(";", 0)==0)   // comments are skipped
					continue;
				else if(cmd.IndexOf(";", 0)>0)	// removing strings after ";"
				{
					string delimeter = ";";
					string[] items = cmd.Split(delimeter.ToCharArray());
					cmd = items[0].ToString().Trim();
				}	
				
                                
                if(Reviseds.Count == 0)
				{
                    if (!AddToOriginals(cmd, ref originals))
					{					    		
						// When else condition is satisfied, forward compatible error occurs
                        LengthUnitItems lengthItem = UnitUtils.ToDisplayLengthUnit(UnitFactor.LengthFactor);
                        ForceUnitItems forceUnit = UnitUtils.ToDisplayForceUnit(UnitFactor.ForceFactor);

                        const string msg = "There exist some problems in opened original MGT file. OK to continue?\n";
                        string msgB = $"[{0}]File:{cmd} Unit={lengthItem}-{forceUnit}";
						var dr = MessageBox.Show(msg + msgB, m_cmdName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
						if(dr == DialogResult.Cancel || dr == DialogResult.None)
							return false;
					}
				}
				else
				{
                    if (!AddToReviseds(cmd, ref reviseds))
					{
                        LengthUnitItems lengthItem = UnitUtils.ToDisplayLengthUnit(UnitFactor.LengthFactor);
                        ForceUnitItems forceUnit = UnitUtils.ToDisplayForceUnit(UnitFactor.ForceFactor);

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


		#region Private methods
        protected Hashtable originals = new Hashtable();
        protected ArrayList reviseds = new ArrayList();
        /// <summary>
        /// Hashtable which holds original data
        /// </summary>
        protected Hashtable Originals { get => this.originals; }
        /// <summary>
        /// ArrayList which holds new data
        /// </summary>
        protected ArrayList Reviseds { get => this.reviseds; }

        protected abstract bool AddToOriginals(string row, ref System.Collections.Hashtable origiHashtable);
        protected abstract bool AddToReviseds(string row, ref System.Collections.ArrayList origiArraylist);

        /// <summary>
        /// As the target hashtable is DIRECLTY passed to the database, it will be deep-copied at the beginning of FindChange calls.  
        /// </summary>
        /// <returns></returns>
        protected virtual bool DeepCopy()
        {
            return true;
        }
    
    
        #endregion

    }
}
