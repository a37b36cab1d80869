/*
 * Two small types for the workflow layer. WorkflowExecuteInfo wraps a pointer to the unmanaged
 * TelleRa.Workflow.WorkflowExecuteInfo structure that is passed to callbacks. WorkflowException is
 * an exception whose Fail flag separates failures from warnings.
 */
using System;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// 用于在"TelleRa.Workflow.FunctionObject"中的回调函数中传递的上下文信息。
    /// </summary>
    public partial class WorkflowExecuteInfo
    {
        internal unsafe TelleRa.Workflow.WorkflowExecuteInfo* executeInfo;

        internal unsafe WorkflowExecuteInfo(TelleRa.Workflow.WorkflowExecuteInfo* ExecuteInfo)
        {
            // The pointer is stored as given, with no null check and no copy of the structure, so
            // it is usable only while the memory it points to stays valid.
            this.executeInfo = ExecuteInfo;
        }
    }

    /// <summary>
    /// .Net工作流异常类。用*Get方法在回调函数中获取异常，如果不是该类的异常，执行工作流时会自动抛出异常，调用方负责异常处理。异常情况的异常也是用此类型表示。
    /// 它是在IWorkflow的Execute方法中执行工作流，或者在回调函数中使用ThrowXXX方法抛出的异常。
    /// </summary>
    public class WorkflowException : System.Exception
    {
        private bool fail;

        /// <summary>
        /// 初始化 System.Exception 类的新实例。
        /// </summary>
        /// <param name="Message">异常的详细描述。</param>
        /// <param name="Fail">为true时表示流程处理失败，工作流会回滚重置的环节和修改的数据。为false时表示流程处理警告，工作流不会回滚重置的环节，但修改的数据需要调用方确认(DbStream.CancelLockRow)，不确认时会回滚，但引起异常的环节独立回滚(AutoRollback为false)，因为异常的环节可能已经引起了有副作用不可回滚的动作。</param>
        public WorkflowException(string Message, bool Fail)
            : base(Message)
        {
            // Fail is set only here and exposed read-only, so it cannot change after the exception
            // is created.
            this.fail = Fail;
        }
        #region 属性

        /// <summary>
        /// 获取导致该异常的原因。为true时表示流程处理失败，工作流会回滚重置的环节和修改的数据。为false时表示流程处理警告，工作流不会回滚重置的环节，但修改的数据需要调用方确认(DbStream.CancelLockRow)，不确认时会回滚，但引起异常的环节独立回滚(AutoRollback为false)，因为异常的环节可能已经引起了有副作用不可回滚的动作。
        /// </summary>
        public bool Fail
        {
            get
            {
                return fail;
            }
        }

        #endregion 属性
    }
}
