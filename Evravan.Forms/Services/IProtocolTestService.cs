/*
 * A single asynchronous Test call with no inputs and no result value.
 */
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public interface IProtocolTestService
    {
        Task Test();
    }
}
