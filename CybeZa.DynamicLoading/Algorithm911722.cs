/*
 * Subclasses FixTaskWorksAlgorithm, passing caller and parameters to its base unchanged, and
 * refuses document-selection form setup.
 */
using System;
using System.Windows.Forms;
using CybeZa;
using CybeZa.Common;
using CybeZa.Core;
using CybeZa.Database;
using CybeZa.Forms;
using CybeZa.Database.Adapters;
using CybeZa.Common.ParametersAdapters;

namespace CybeZa.DynamicLoading
{
	public class Algorithm911722 : FixTaskWorksAlgorithm
	{
		public Algorithm911722(IParameterable caller, System.Collections.Hashtable parameters) : base(caller, parameters)
		{
		}

		protected override void InitSelDocForm()
		{
			// Any call to InitSelDocForm on this algorithm throws NotSupportedException.
			throw new NotSupportedException();
		}
	}
}
