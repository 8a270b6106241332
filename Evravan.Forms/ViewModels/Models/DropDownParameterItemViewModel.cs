/*
 * One entry of a drop-down parameter. Index is the value written to the device, and Title is the
 * text shown. CanChoose decides whether the item is listed, and Execute is an extra step that runs
 * after a successful write.
 */
using System;
using System.Threading.Tasks;
using Evravan.Forms.Models;
using Prism.Mvvm;

namespace Evravan.Forms.ViewModels.Models
{
    public class DropDownParameterItemViewModel : BindableBase
    {
        private int _index;
        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public override string ToString()
        {
            return Title;
        }

        private bool _canChoose = true;
        public bool CanChoose
        {
            get => _canChoose;
            set => SetProperty(ref _canChoose, value);
        }

        /// <summary>
        /// Defaults to a task that completes at once with true, so an item with no extra work
        /// counts as succeeded.
        /// </summary>
        public Func<Paraset, Task<bool>> Execute { get; set; } = (paraset) => Task.FromResult(true);
    }
}
