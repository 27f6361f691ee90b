namespace Calratix.Common
{
    /// <summary>
    /// A query sent to the server
    /// </summary>
    public class DataQuery
    {
        /// <summary>
        /// When not empty, stands in the query log for the caller's address
        /// </summary>
        public string IPMask { get; set; }

        /// <summary>
        /// The query's text
        /// </summary>
        public string QueryText { get; set; }

        /// <summary>
        /// Returns the query's text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return QueryText;
        }
    }
}
