/*
 * Carries the complete state of one device as settable properties, with no logic of its own. When
 * reading, DataSetService fills a new instance group by group; when writing, it passes one
 * instance to every group service. A group service can skip a null group when writing, as
 * GroupIdAusgaengeService does for Outputs.
 */
using Evravan.Forms.Models;
using System.Collections.Generic;

namespace Evravan.Forms.Utils
{
    public class TwinData
    {
        public MachineState MachineState { get; set; }
        public ApplType ApplType { get; set; }

        public DataFromPs DataFromPs { get; set; }
        public EOLdata EOLdata { get; set; }
        public LOCDataIn LOCDataIn { get; set; }
        public OperatingData OperatingData { get; set; }
        public VersionSW VersionSW { get; set; }
        public List<ErrorInfo> ErrorInfo { get; set; }
        public List<Parameter> Parameter { get; set; }
        public List<Parameter> HmiParameter { get; set; }
        public List<CurrentError> CurrentErrors { get; set; }
        public List<CurrentError> LatchErrors { get; set; }
        public Paraset ActiveParaSet { get; set; }

        public Outputs Outputs { get; set; }
        public InfoAnalogInOut InfoAnalogInOut { get; set; }
        public CustomOperatingData CustomOperatingData { get; set; }

        /// <summary>
        /// These are nullable, so they can hold no value as distinct from 0; Get&lt;T&gt; has
        /// converters for exactly uint? and float?.
        /// </summary>
        public uint? SpsInput1 { get; set; }
        public float? SpsInput2 { get; set; }
        public float? SpsInput3 { get; set; }
        public float? SpsInput4 { get; set; }

        public uint? SpsOutput1 { get; set; }
        public float? SpsOutput2 { get; set; }
        public float? SpsOutput3 { get; set; }
        public float? SpsOutput4 { get; set; }
    }
}
