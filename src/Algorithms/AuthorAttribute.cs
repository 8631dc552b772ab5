using System;

namespace Algorithms {
    /// <summary>
    /// Marks a type of this library with the name of the person who wrote it.
    /// </summary>
    public class AuthorAttribute : Attribute {
        #region Variables Declaration
        private readonly string mName;
        #endregion

        #region Constructors
        /// <param name="name">Author's name, e.g. "Doe, Jane"</param>
        public AuthorAttribute(string name) {
            mName = name;
        }
        #endregion
    }
}
