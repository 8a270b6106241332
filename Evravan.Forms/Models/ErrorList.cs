/*
 * Maps the set bits of a device error word to numbered error entries. A fixed table gives the 31
 * Appl bits (0x1 to 0x40000000) the numbers 1 to 31 and the 32 LE bits (0x1 to 0x80000000) the
 * numbers 32 to 63. GetErrors filters that table by error type and by bit overlap, returning
 * matches in table order. When nothing matches, it returns one entry numbered 0 that carries the
 * raw code instead.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evravan.Forms.Models
{
    public static class ErrorList
    {
        /// <summary>
        /// Each entry holds one bit, and within a type the bits are distinct, so a word with n
        /// known bits set yields n entries. The same bit value appears once per type, so the type
        /// has to be matched as well.
        /// </summary>
        public static readonly List<CurrentError> Errors = new List<CurrentError>
        {
            new CurrentError(1, ErrorType.Appl, 0x00000001),
            new CurrentError(2, ErrorType.Appl, 0x00000002),
            new CurrentError(3, ErrorType.Appl, 0x00000004),
            new CurrentError(4, ErrorType.Appl, 0x00000008),
            new CurrentError(5, ErrorType.Appl, 0x00000010),
            new CurrentError(6, ErrorType.Appl, 0x00000020),
            new CurrentError(7, ErrorType.Appl, 0x00000040),
            new CurrentError(8, ErrorType.Appl, 0x00000080),
            new CurrentError(9, ErrorType.Appl, 0x00000100),
            new CurrentError(10, ErrorType.Appl, 0x00000200),
            new CurrentError(11, ErrorType.Appl, 0x00000400),
            new CurrentError(12, ErrorType.Appl, 0x00000800),
            new CurrentError(13, ErrorType.Appl, 0x00001000),
            new CurrentError(14, ErrorType.Appl, 0x00002000),
            new CurrentError(15, ErrorType.Appl, 0x00004000),
            new CurrentError(16, ErrorType.Appl, 0x00008000),
            new CurrentError(17, ErrorType.Appl, 0x00010000),
            new CurrentError(18, ErrorType.Appl, 0x00020000),
            new CurrentError(19, ErrorType.Appl, 0x00040000),
            new CurrentError(20, ErrorType.Appl, 0x00080000),
            new CurrentError(21, ErrorType.Appl, 0x00100000),
            new CurrentError(22, ErrorType.Appl, 0x00200000),
            new CurrentError(23, ErrorType.Appl, 0x00400000),
            new CurrentError(24, ErrorType.Appl, 0x00800000),
            new CurrentError(25, ErrorType.Appl, 0x01000000),
            new CurrentError(26, ErrorType.Appl, 0x02000000),
            new CurrentError(27, ErrorType.Appl, 0x04000000),
            new CurrentError(28, ErrorType.Appl, 0x08000000),
            new CurrentError(29, ErrorType.Appl, 0x10000000),
            new CurrentError(30, ErrorType.Appl, 0x20000000),
            new CurrentError(31, ErrorType.Appl, 0x40000000),
            new CurrentError(32, ErrorType.LE, 0x00000001),
            new CurrentError(33, ErrorType.LE, 0x00000002),
            new CurrentError(34, ErrorType.LE, 0x00000004),
            new CurrentError(35, ErrorType.LE, 0x00000008),
            new CurrentError(36, ErrorType.LE, 0x00000010),
            new CurrentError(37, ErrorType.LE, 0x00000020),
            new CurrentError(38, ErrorType.LE, 0x00000040),
            new CurrentError(39, ErrorType.LE, 0x00000080),
            new CurrentError(40, ErrorType.LE, 0x00000100),
            new CurrentError(41, ErrorType.LE, 0x00000200),
            new CurrentError(42, ErrorType.LE, 0x00000400),
            new CurrentError(43, ErrorType.LE, 0x00000800),
            new CurrentError(44, ErrorType.LE, 0x00001000),
            new CurrentError(45, ErrorType.LE, 0x00002000),
            new CurrentError(46, ErrorType.LE, 0x00004000),
            new CurrentError(47, ErrorType.LE, 0x00008000),
            new CurrentError(48, ErrorType.LE, 0x00010000),
            new CurrentError(49, ErrorType.LE, 0x00020000),
            new CurrentError(50, ErrorType.LE, 0x00040000),
            new CurrentError(51, ErrorType.LE, 0x00080000),
            new CurrentError(52, ErrorType.LE, 0x00100000),
            new CurrentError(53, ErrorType.LE, 0x00200000),
            new CurrentError(54, ErrorType.LE, 0x00400000),
            new CurrentError(55, ErrorType.LE, 0x00800000),
            new CurrentError(56, ErrorType.LE, 0x01000000),
            new CurrentError(57, ErrorType.LE, 0x02000000),
            new CurrentError(58, ErrorType.LE, 0x04000000),
            new CurrentError(59, ErrorType.LE, 0x08000000),
            new CurrentError(60, ErrorType.LE, 0x10000000),
            new CurrentError(61, ErrorType.LE, 0x20000000),
            new CurrentError(62, ErrorType.LE, 0x40000000),
            new CurrentError(63, ErrorType.LE, 0x80000000)
        };

        public static IEnumerable<CurrentError> GetErrors(ErrorType errorType, ulong bitCode)
        {
            // A zero word means no error and gives an empty result, not the number-0 entry.
            if (bitCode == 0)
            {
                return Enumerable.Empty<CurrentError>();
            }

            // Example: LE with 0x00000005 overlaps 0x1 and 0x4, giving numbers 32 and 34. When at
            // least one bit matches, bits that have no table entry for the type are dropped
            // without notice.
            var errors = Errors.Where(x => x.ErrorType == errorType && (x.BitCode & bitCode) != 0).ToList();

            if (!errors.Any() && bitCode != 0)
            {
                // Reached only when every set bit is unknown for the type, e.g. Appl with
                // 0x80000000 or any bit above 31. Number 0 marks the unmapped code and keeps the
                // raw word.
                return new[] { new CurrentError(0, errorType, bitCode) };
            }

            return errors;
        }
    }
}
