using Evravan.Forms.Models;
using System;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Classifies parameters by index for the choice of editor.
    /// </summary>
    public interface IParameterHelperService
    {
        /// <summary>
        /// Determines if a parameter with a given index is a Dropdown Parameter.
        /// </summary>
        /// <param name="index">The index of the parameter in the HmiParameter array</param>
        /// <returns>True if the parameter is a Dropdown parameter, otherwiese false</returns>
        bool IsDropDownParameter(int index);

        /// <summary>
        /// Determines if a parameter with a given index is censored (e.g. only limited items are shown/ hidden based on current state).
        /// </summary>
        /// <param name="index">The index of the parameter to check</param>
        /// <returns>True if the value is censored, otherwise false</returns>
        bool IsCensored(int index);

        /// <summary>
        /// Determines the list of available items the dropdown parameter can represent
        /// </summary>
        /// <param name="low">The lower boundary of the parameter. Ignored for dropdown parameter</param>
        /// <param name="high">The higher boundary of the parameter. Ignored for dropdown parameter</param>
        /// <param name="index">The parameterIndex</param>
        /// <returns>An observable list of mapping from possible parameter value to description (e.g. 0:PNP)</returns>
        IObservable<(string Text, int Value)> GetDropDownItemStrings(int low, int high, ushort index);

        /// <summary>
        /// Returns the physical unit shown next to the value.
        /// </summary>
        string GetPhyUnit(Parameter parameter);
    }
}
