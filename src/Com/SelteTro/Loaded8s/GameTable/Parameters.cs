namespace Com.SelteTro.Loaded8s.GameTable
{
    /// <summary>
    /// A message payload of one value. The Serializer writes fields by name, so it goes out as
    /// { "val1": value }, keyed as the older protocol keys its arguments.
    /// </summary>
    public class SingleParameter<T>
    {
        public T val1;

        public SingleParameter() { }

        public SingleParameter(T v1)
        {
            val1 = v1;
        }
    }

    /// <summary>
    /// A message payload of two values, sent as { "val1": first, "val2": second }.
    /// </summary>
    public class DoubleParameter<T1, T2>
    {
        public T1 val1;
        public T2 val2;

        public DoubleParameter() { }

        public DoubleParameter(T1 v1, T2 v2)
        {
            val1 = v1;
            val2 = v2;
        }
    }
}
