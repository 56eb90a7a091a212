/*
 * Gives COM callers query-ID generation through IRpfInterop: the MSAA and UIA entry points wrap
 * their element in an MsaaElementInfo and pass it to one shared helper. That helper builds a
 * temporary RecordedStep and reads the full and/or partial query IDs from it, returning 0 on
 * success or 50 when the element is null.
 */
using System;
using Accessibility;
using System.Runtime.InteropServices;
using MS.RecordPlaybackFramework.Extensions;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace MS.RecordPlaybackFramework
{
    /// <summary>
    /// Implements the 'IRpfInterop' interface.
    /// </summary>
    /// <QualityBand>Preliminary</QualityBand>
    [Guid("F018347F-AE44-43f2-A3D0-EE624353C7CB")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class RpfInterop : IRpfInterop
    {
        #region Private Method
        /// <summary>
        /// Both out values stay null for any ID the flag doesn't request, so with neither flag set
        /// the method returns 0 and two nulls.
        /// </summary>
        internal int GenerateQueryIdForElement(
            MsaaElementInfo msaaElementInfo, 
            GenerateQueryId generateQidFlag, 
            out string partialQueryId, 
            out string fullQueryId)
        {
            partialQueryId = null;
            fullQueryId = null;

            //If the specified element was invalid, we can't do anything
            if (null == msaaElementInfo)
            {
                return 50;
            }

            // The step exists only so query IDs can be computed, so its other arguments are an
            // empty string, a default Point and the current time.
            RecordedStep recordedStep = 
                new RecordedStep(
                    msaaElementInfo,
                    string.Empty,
                    new Point(),
                    DateTime.Now);

            // A fresh options object starts from SetDefault, with HTML DOM info collection on.
            recordedStep.RecordingOptions = new NativeCollectorRecordingOptions();
            recordedStep.RecordingOptions.CollectHTMLDOMInfo = true;

            //Need to do this because we use 'Id' during Full QID generation
            if (0 != (generateQidFlag & GenerateQueryId.FullQueryId))
            {
                recordedStep.GenerateFullQueryId();
                fullQueryId = recordedStep._msaaElementInfo.FullQueryId;
            }

            // Each flag is tested on its own with a bitwise AND, so a value with both bits set
            // yields both IDs.
            if (0 != (generateQidFlag & GenerateQueryId.PartialQueryId))
            {
                // UpdateRecordedStep fills in the element's QueryId, which is then returned as the
                // partial ID.
                recordedStep.UpdateRecordedStep();
                partialQueryId = recordedStep._msaaElementInfo.QueryId;
            }
            
            return 0;
        }
        #endregion

        #region IRpfInterop Members

        /// <summary>
        /// Implementation of 'IRpfInterop.GenerateQueryIdForMsaaElement'.
        /// </summary>
        public int GenerateQueryIdForMsaaElement(
            Accessibility.IAccessible pAccObject, 
            object childId, 
            GenerateQueryId generateQidFlag, 
            out string partialQueryId, 
            out string fullQueryId)
        {
            partialQueryId = null;
            fullQueryId = null;

            IAccessible accessible = pAccObject;

            //If the specified element was invalid, we can't do anything
            if (null == accessible)
            {
                return 50;
            }

            // The caller's childId goes into the element info unchanged, and the helper's status
            // code is passed straight back.
            return GenerateQueryIdForElement(
                new MsaaElementInfo(accessible, childId),
                generateQidFlag,
                out partialQueryId,
                out fullQueryId);
        }

        /// <summary>
        /// Implementation of 'IRpfInterop.GenerateQueryIdForUiaElement'.
        /// </summary>
        public int GenerateQueryIdForUiaElement(
            object automationElement, 
            GenerateQueryId generateQidFlag, 
            out string partialQueryId, 
            out string fullQueryId)
        {
            partialQueryId = null;
            fullQueryId = null;

            AccessibleUia accessibleUia = new AccessibleUia(automationElement);

            //If the specified element was invalid, we can't do anything
            if (null == automationElement)
            {
                return 50;
            }

            // UIA elements take the same path as MSAA ones: the AccessibleUia wrapper takes the
            // place of the accessible object, with child id 0.
            return GenerateQueryIdForElement(
                new MsaaElementInfo(accessibleUia, 0),
                generateQidFlag,
                out partialQueryId,
                out fullQueryId);
        }        
        #endregion
    }
}
