/*
 * Item model contract that exposes only a settable Title.
 */
namespace Evravan.Forms.ViewModels.Models
{
    public interface INameValueItemModel
    {
        string Title { get; set; }
    }
}
