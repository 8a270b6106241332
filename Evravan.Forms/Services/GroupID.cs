namespace Evravan.Forms.Services
{
    /// <summary>
    /// Protocol group identifiers, with gaps such as 16 to 18. The trailing notes state whether
    /// each group is read, written or both.
    /// </summary>
    public enum GroupID
    {
        GROUP_ID_PARAMETER = 2,// Lesen und Schreiben
        GROUP_ID_LOC_DATA_IN = 3,// Prozessdaten vom Feldbus, schreiben
        GROUP_ID_OPERATING_DATA = 4,// Betriebsdaten, nur Lesen
        GROUP_ID_EOL_DATA = 5, // Geräteinfos, nur Lesen
        GROUP_ID_UTAB_FLOAT = 6, // Utabellen float Werte, schreiben
        GROUP_ID_UTAB_UINT32 = 7,// Utabellen uint32 Werte, schreiben
        GROUP_ID_AUSGAENGE = 8,// Ausgänge, lesen
        GROUP_ID_INFO_ANALOG = 9, // Analoginfos unskaliert, lesen
        GROUP_ID_VOLT_MEASURE = 10, // Spannungsmessung, Abschalt- und Vorabschaltschwelle Lesen und Schreiben
        GROUP_ID_ERROR_INFO = 11, // angefallene Errors, nur Lesen
        GROUP_ID_VERSION_S = 12, // Softwareversion, nur Lesen
        GROUP_ID_CONTROL = 13, // Steuerung, Lesen und Schreiben
        GROUP_ID_MMI_DATA = 14, // Module ID, Seriennummer, Produktionsdatum, nur Lesen
        GROUP_ID_JWX_INFO = 15, // JW_x axuelle spannung in hex, nur Lesen
        /// <summary>
        /// The counter total comes from the high byte.
        /// </summary>
        GROUP_ID_ERROR_COUNTERS = 19, // Errorzähler, die Summe/Highbyte = Summe, nur Lesen
        GROUP_ID_UTAB_UINT8 = 20, // Utab Typ UNIT8, z.B. zu FW 345 
        GROUP_ID_STO_DATA_IN = 21  // Processdaten von Megamodul Extension: SPS In, Digital In 1/2
    }
}
