/*
 * Returns a scrambled stream for an input stream and a ScrambleMask.
 */
using System.IO;
using System.Security.Cryptography;

namespace Evravan.Forms.Services
{
    public interface IScrambleService
    {
        Stream Scramble(Stream inStream, ScrambleMask mask);
    }
}
