/*
 * Lists the file operations that can be requested, such as loading, saving, importing and
 * exporting, including label files. Also defines the handler signature that carries such a request
 * together with its sender.
 */
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Delegates
{
    public enum FILE_OPERATION
    {
        LOAD_FILE,
        LOAD_FROM_FILE,
        LOAD_DEFAULT_DEVICE,
        LOAD_DEFAULT_MODULE,
        UPDATE,
        SAVE,
        SAVE_AS,
        SAVE_COPY,
        IMPORT,
        IMPORT_FROM_FILE,
        EXPORT,
        IMPORT_LABELS_FROM_FILE,
        EXPORT_LABELS_TO_FILE
    }

    public delegate void FileOperationHandler(object sender, FileOperationRequest e);
}
