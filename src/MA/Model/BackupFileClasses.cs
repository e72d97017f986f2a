/*
 * Maps file extensions to a detailed category and a display description, then groups those
 * extensions into the broad classes Documents and Media. The static constructor first fills the
 * per-extension table and then builds each broad class's extension array by scanning that table
 * for a list of detailed categories, so the table must be filled before the grouping. GetClass
 * lowercases a file name's extension and checks Documents before Media, falling back to Other. The
 * description lookup reads back through the per-extension table in the same order as the extension
 * arrays.
 */
using System;
using System.Collections.Generic;
using MA.UI;
using System.IO;

namespace MA.Model {
    public class BackupFileClasses {
        /// <summary>
        /// Maps a broad class to its extension array; the static constructor adds only Documents
        /// and Media, so indexing with Other throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<FileClass, string[]> Extensions;
        /// <summary>
        /// Keys are lowercase with a leading dot, which is the form Path.GetExtension returns once
        /// lowercased, so GetClass can compare them directly.
        /// </summary>
        public static Dictionary<string, FileTypeInfo> FilesExtensionsClasses;

        private static void CookExtensionClasses() {
            // Each call builds a new table, and Add throws ArgumentException on a duplicate key,
            // so each extension may appear only once below.
            FilesExtensionsClasses = new Dictionary<string, FileTypeInfo>();

            FilesExtensionsClasses.Add(".ppt", new FileTypeInfo( FileClassDetailed.POWERPOINT, ResourceText.PowerpointPresentations ));
            FilesExtensionsClasses.Add(".doc", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.WordDocuments ));
            FilesExtensionsClasses.Add(".docx", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.WordDocuments ));
            FilesExtensionsClasses.Add(".pdf", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.PdfDocuments ));
            FilesExtensionsClasses.Add(".xls", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.ExcelDocuments ));
            FilesExtensionsClasses.Add(".xlsb", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.ExcelDocuments ));
            FilesExtensionsClasses.Add(".xlsx", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.ExcelDocuments ));
            FilesExtensionsClasses.Add(".pgp", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.PgpDocuments ));
            FilesExtensionsClasses.Add(".gpg", new FileTypeInfo( FileClassDetailed.WORDPROCESSOR, ResourceText.PgpDocuments ));
            
            FilesExtensionsClasses.Add(".jpg", new FileTypeInfo( FileClassDetailed.PICTUREFILE, ResourceText.JpegPhotos ));
            FilesExtensionsClasses.Add(".jpeg", new FileTypeInfo( FileClassDetailed.PICTUREFILE, ResourceText.JpegPhotos ));
            FilesExtensionsClasses.Add(".nef", new FileTypeInfo( FileClassDetailed.PICTUREFILE, ResourceText.NefPhotos ));
            // PICTUREWORKFILE is in neither group built by the static constructor, so GetClass
            // returns Other for .psd, .tif and .tiff; the one-argument constructor leaves their
            // descriptions empty.
            FilesExtensionsClasses.Add(".psd", new FileTypeInfo( FileClassDetailed.PICTUREWORKFILE ));
            FilesExtensionsClasses.Add(".tif", new FileTypeInfo( FileClassDetailed.PICTUREWORKFILE ));
            FilesExtensionsClasses.Add(".tiff", new FileTypeInfo( FileClassDetailed.PICTUREWORKFILE ));
            
            FilesExtensionsClasses.Add(".avi", new FileTypeInfo( FileClassDetailed.MOVIEFILE, ResourceText.AviVideoFiles ));
            FilesExtensionsClasses.Add(".wmv", new FileTypeInfo( FileClassDetailed.MOVIEFILE, ResourceText.WmvVideoFiles ));
            FilesExtensionsClasses.Add(".mov", new FileTypeInfo( FileClassDetailed.MOVIEFILE, ResourceText.QuicktimeVideoFiles ));
            
            FilesExtensionsClasses.Add(".mp3", new FileTypeInfo( FileClassDetailed.MUSICFILE, ResourceText.Mp3Songs ));
            FilesExtensionsClasses.Add(".m4p", new FileTypeInfo( FileClassDetailed.MUSICFILE, ResourceText.Mp3Songs ));
            FilesExtensionsClasses.Add(".m4a", new FileTypeInfo( FileClassDetailed.MUSICFILE, ResourceText.Mp3Songs ));
            FilesExtensionsClasses.Add(".wma", new FileTypeInfo( FileClassDetailed.MUSICFILE, ResourceText.WmaSongs));
            FilesExtensionsClasses.Add(".ogg", new FileTypeInfo(FileClassDetailed.MUSICFILE, ResourceText.OggSongs));
            FilesExtensionsClasses.Add(".flac", new FileTypeInfo( FileClassDetailed.MUSICFILE, ResourceText.FlacSongs ));
            // MUSIC_WORKFILE is in the Media group, so .wav through .aiff count as Media even
            // though their descriptions are empty.
            FilesExtensionsClasses.Add(".wav", new FileTypeInfo( FileClassDetailed.MUSIC_WORKFILE ));
            FilesExtensionsClasses.Add(".sng", new FileTypeInfo( FileClassDetailed.MUSIC_WORKFILE ));
            FilesExtensionsClasses.Add(".aif", new FileTypeInfo( FileClassDetailed.MUSIC_WORKFILE ));
            FilesExtensionsClasses.Add(".aiff", new FileTypeInfo( FileClassDetailed.MUSIC_WORKFILE ));

            // CARTOON, and the SCRIPTFILE, BINARY_STUFF and WINDOWSLINK entries further down, are
            // in no group, so these extensions classify as Other.
            FilesExtensionsClasses.Add(".gif", new FileTypeInfo( FileClassDetailed.CARTOON ));
            FilesExtensionsClasses.Add(".png", new FileTypeInfo( FileClassDetailed.CARTOON ));

            FilesExtensionsClasses.Add(".txt", new FileTypeInfo(FileClassDetailed.TEXTFILE, ResourceText.TextDocuments ));
            FilesExtensionsClasses.Add(".cs", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".csproj", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".sln", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".vbproj", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".resources", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".properties", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".resx", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".cpp", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".c", new FileTypeInfo( FileClassDetailed.SCRIPTFILE));
            FilesExtensionsClasses.Add(".java", new FileTypeInfo(FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".config", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));
            FilesExtensionsClasses.Add(".php", new FileTypeInfo( FileClassDetailed.SCRIPTFILE ));

            FilesExtensionsClasses.Add(".exe", new FileTypeInfo( FileClassDetailed.BINARY_STUFF ));
            FilesExtensionsClasses.Add(".pdb", new FileTypeInfo( FileClassDetailed.BINARY_STUFF ));
            FilesExtensionsClasses.Add(".lnk", new FileTypeInfo( FileClassDetailed.WINDOWSLINK ));

        }


        /// <summary>
        /// Loops over the categories in the order given and, for each one, collects every table
        /// extension with that category. The result is therefore grouped by category order, and
        /// within a category it follows the dictionary's key order. A category with no entries adds
        /// nothing, and an empty input gives an empty array.
        /// </summary>
        private static string[] CookExtensionClass(FileClassDetailed[] classes) {
            List<string> extensions = new List<string>();
            foreach( FileClassDetailed fileClass in classes ) {
                foreach (string extension in FilesExtensionsClasses.Keys) {
                    if( FilesExtensionsClasses[extension].FileClassDetailed == fileClass ) {
                        extensions.Add(extension);
                    }
                }    
            }
            return extensions.ToArray();
        }

        /// <summary>
        /// Runs once, before the class is first used; CookExtensionClasses must come first because
        /// CookExtensionClass reads FilesExtensionsClasses.
        /// </summary>
        static BackupFileClasses() {

            Extensions = new Dictionary<FileClass, string[]>();

            CookExtensionClasses();
            
            Extensions.Add( FileClass.Documents, CookExtensionClass(new FileClassDetailed[] {FileClassDetailed.POWERPOINT,
                                                                                             FileClassDetailed.WORDPROCESSOR,
                                                                                             FileClassDetailed.TEXTFILE}));
            Extensions.Add( FileClass.Media, CookExtensionClass( new FileClassDetailed[] { FileClassDetailed.PICTUREFILE,
                                                                                           FileClassDetailed.MOVIEFILE,
                                                                                           FileClassDetailed.MUSICFILE,
                                                                                           FileClassDetailed.MUSIC_WORKFILE })); 
        }


        

        /// <summary>
        /// Example: "Report.DOCX" gives ".DOCX", which lowercases to ".docx" and is found in the
        /// Documents array, so the result is Documents. A name without an extension gives an empty
        /// string, which matches no entry and yields Other.
        /// </summary>
        public static FileClass GetClass(string filename) {
            string exte = Path.GetExtension(filename);
            foreach (string extension in Extensions[FileClass.Documents] )
                if (exte.ToLower().Equals(extension))
                    return FileClass.Documents;
            foreach (string extension in Extensions[FileClass.Media])
                if (exte.ToLower().Equals(extension))
                    return FileClass.Media;
            // Reached both for extensions missing from the table and for listed ones whose
            // category is in neither group.
            return FileClass.Other;
        }
        public static string[] GetClassExtensions(FileClass theClass) {
            return Extensions[theClass];
        }

        /// <summary>
        /// Returns one description per extension, in the same order as GetClassExtensions, so the
        /// two arrays line up by index. Several extensions share a description, such as .doc and
        /// .docx, and Media entries without one give empty strings, so values can repeat.
        /// </summary>
        public static string[] GetClassExtensionsDescriptions(FileClass theClass ) {
            List<String> extensions = new List<string>();
            foreach (string extension in Extensions[theClass]) {
                extensions.Add(FilesExtensionsClasses[extension].Description);
            }
            return extensions.ToArray();
        }

        /// <summary>
        /// Pairs a detailed category with its display text, stored by value in the per-extension
        /// table.
        /// </summary>
        public struct FileTypeInfo {
            public FileClassDetailed FileClassDetailed;
            public string Description;

            public FileTypeInfo( FileClassDetailed FileClassDetailed, string Description ) {
                this.FileClassDetailed = FileClassDetailed;
                this.Description = Description;
            }

            /// <summary>
            /// Used where no display text exists; it sets Description to an empty string rather
            /// than leaving it null.
            /// </summary>
            public FileTypeInfo( FileClassDetailed FileClassDetailed ){
                this.FileClassDetailed = FileClassDetailed;
                this.Description = "";
            }
        }
    }
}
