/*
 * A serializable list of strings with no members of its own.
 */
using System;
using System.Collections.Generic;

namespace MA
{
    [Serializable]
    public class BackupFoldersMap : List<String> { }
}
