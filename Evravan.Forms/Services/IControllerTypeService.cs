/*
 * Looks up the ControllerTypeInfo that belongs to a given ApplType value.
 */
using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    public interface IControllerTypeService
    {
        ControllerTypeInfo GetInfo(ApplType applType);
    }
}
