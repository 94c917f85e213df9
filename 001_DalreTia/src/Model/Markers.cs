/*
 * Defines one block of consecutive marker codes counting up from kYdff_MarkerBegin. Each value is
 * the base plus an offset from 0 to 0xB.
 */
namespace DalreTia.Model
{
    internal enum Markers
    {
        kYdff_MarkerBegin = 44192,
        kYdff_HeaderItem = kYdff_MarkerBegin,
        kYdff_DataItem=kYdff_MarkerBegin+1,
        kYdff_DataSectionBegin=kYdff_MarkerBegin+2,
        kYdff_DataSectionEnd=kYdff_MarkerBegin+3,
        kYdff_OtherItem=kYdff_MarkerBegin+4,
        kYdff_ChildTableStart=kYdff_MarkerBegin+5,
        kYdff_ChildTableEnd=kYdff_MarkerBegin+6,
        kYdff_OtherItemEx=kYdff_MarkerBegin+7,
        kYdff_LogMessage=kYdff_MarkerBegin+8,
        kYdff_YtsStructureDef=kYdff_MarkerBegin+9,
        kYdff_YdfFrameItem1Obsolete=kYdff_MarkerBegin+0xA,
        kYdff_YdfFrame2Item=kYdff_MarkerBegin+0xB,
        /// <summary>
        /// MarkerEnd equals the last real marker, so MarkerBegin through MarkerEnd inclusive covers
        /// every marker, as HeaderItem shares MarkerBegin's value.
        /// </summary>
        kYdff_MarkerEnd=kYdff_YdfFrame2Item,
    };
}
