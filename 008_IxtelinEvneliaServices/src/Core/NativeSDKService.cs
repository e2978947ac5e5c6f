/*
 * Base for services that wrap native controllers. Its constructor creates the crash callback
 * before a derived constructor passes it to native initialization. GetOperateState converts native
 * status values for derived classes, and crashes reach subscribers through OnNativeDllCrashed.
 */
using System;
using Ixtelin.Evnelia.ImportLibrary;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.Core
{
    /// <summary>
    /// 包装原生SDK模块的服务基类：崩溃回调与操作结果转换
    /// </summary>
    public abstract class NativeSDKService : INativeSDKService
    {
        /// <summary>
        /// 传给原生模块的崩溃回调。保存在字段中，使委托在模块使用期间不被回收
        /// </summary>
        protected readonly NativeDllCrashedCallback _nativeDllCrashedCallback;

        public event EventHandler<NativeDllCrashedEventArgs> NativeDllCrashed;

        protected NativeSDKService()
        {
            _nativeDllCrashedCallback = OnNativeDllCrashed;
        }

        public abstract void FreeModule();

        /// <summary>
        /// 原生操作结果转为服务操作结果（两个枚举数值一致）
        /// </summary>
        protected OperateResult GetOperateState(NativeOperateResult state)
        {
            var value = (int)state;
            // Values missing from OperateResult become Unknown instead of an undefined enum value.
            return Enum.IsDefined(typeof(OperateResult), value) ? (OperateResult)value : OperateResult.Unknown;
        }

        protected virtual void OnNativeDllCrashed(string logFilePath)
        {
            // The local copy keeps a concurrent unsubscribe from causing a null call.
            var handler = NativeDllCrashed;
            if (handler != null)
            {
                handler(this, new NativeDllCrashedEventArgs(logFilePath));
            }
        }
    }
}
