/*
 * Groups file extensions by category. Each member is an extension whose dot is replaced by a
 * leading underscore, which also lets names such as _3gp start legally; the Description attribute,
 * read through reflection, holds the category label.
 */
using System.ComponentModel;

namespace CaldeDor.Prototype.Utility
{
    [Description("视频文件")]
    public enum VideoFormat
    {
        _mp4,
        _wmv,
        _avi,
        _3gp,
        _rm,
        _asf,
        _asx,
        _rmvb,
        _flv,
        _mkv,
        _mov,
        _mpeg,
        _mpg,
        _mpe,
        _m4v,
        _dat,
        _vob,
        _ogg
    }

    [Description("音频文件")]
    public enum AudioFormat
    {
        _mp3,
        _wmv,
        _wma,
        _wav,
        _aac
    }

    [Description("Office Word文件")]
    public enum WordFormat
    {
        _doc,
        _docx
    }

    [Description("Office Excel文件")]
    public enum ExcelFormat
    {
        _xls,
        _xlsx
    }

    [Description("Office PowerPoint文件")]
    public enum PowerPointFormat
    {
        _ppt,
        _pptx
    }

    [Description("Allavan Test文件")]
    public enum TestFormat
    {
        _test
    }
}
