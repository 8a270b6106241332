/*
 * Holds one error entry for display binding. Number, Name, IsAct and Timestamp raise change
 * notifications through SetProperty when their values differ, while Error is a plain property that
 * carries the ErrorInfo.
 */
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Prism.Mvvm;

namespace Evravan.Forms.ViewModels.Models
{
    public class ErrorItemModel : BindableBase
    {
        private uint _number;
        public uint Number { get => _number; set => SetProperty(ref _number, value); }

        private string _name;
        public string Name { get => _name; set => SetProperty(ref _name, value); }

        /// <summary>
        /// Assigning Error raises no PropertyChanged, so bindings on it update only when the item
        /// is rebound.
        /// </summary>
        public ErrorInfo Error { get; set; }

        private bool _isAct;
        public bool IsAct { get => _isAct; set => SetProperty(ref _isAct, value); }

        private uint _timeStamp;
        public uint Timestamp { get => _timeStamp; set => SetProperty(ref _timeStamp, value); }
    }
}
