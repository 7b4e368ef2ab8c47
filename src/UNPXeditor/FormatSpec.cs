namespace UNPXeditor
{
    // The integer members 0..5 equal the codes in format bits 10:8.
    public enum ValueType
    {
        UINT8 = 0,
        INT8 = 1,
        UINT16 = 2,
        INT16 = 3,
        UINT32 = 4,
        INT32 = 5,
        IQ_I16,
        IQ_I32,
        IQ_U16,
        IQ_U32,
        ROOT,
        BIT_FIELD,
        ABS_FLOAT,
        PU_FLOAT
    }

    // The members equal the codes in format bits 11:8 of a bit field.
    public enum BitsRepresentation
    {
        ENUM = 0,
        BINARY = 1,
        DECIMAL = 2,
        HEX = 3
    }

    // Format bits 15:14; 0 is an ordinary read/write parameter.
    public enum AccessType
    {
        READ_ONLY = 1
    }

    public struct FormatSpec
    {
        public AccessType AccessType;
        public ValueType ValueType;
        public BitsRepresentation BitsRepresentation;
        public ushort Qvalue;
        public ushort Precision;
        public ushort BitsOffset;
        public ushort BitsCount;
    }
}
