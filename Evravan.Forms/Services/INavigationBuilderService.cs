/*
 * Supplies the navigation items as BaseNavigationItemModel values.
 */
using System.Collections.Generic;
using Evravan.Forms.ViewModels.Models;

namespace Evravan.Forms.Services
{
    public interface INavigationBuilderService
    {
        IEnumerable<BaseNavigationItemModel> GetItems();
    }
}
