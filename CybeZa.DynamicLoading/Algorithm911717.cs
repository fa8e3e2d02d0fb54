/*
 * Defines an OnlineAlgorithm subclass that only forwards its constructor arguments to the base
 * class and implements IParameterable.
 */
using CybeZa.Core;
using CybeZa.Common;

namespace CybeZa.DynamicLoading
{
    public class Algorithm911717 : OnlineAlgorithm, IParameterable
    {
        public Algorithm911717(IParameterable caller, System.Collections.Hashtable parameters)
            : base(caller, parameters)
        {
        }

        #region IParameterable Members

        /// <summary>
        /// Has an empty body, so calling it reads no input and changes no state.
        /// </summary>
        public void InputParameter()
        {


        }
        #endregion
    }
}
