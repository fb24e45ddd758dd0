namespace Dradavio
{
    public enum BottomBtnType
    {
        Detail,
        GiveUp,
        Confirm,
        Return,
        Upgrade,
        Inventory,
        Switch,
        Purchase,
        SkillNode,
        Continue,
        TrainSetting,
        Retry,
        Reserve,
        CancelReserve,
        /// <summary>
        /// Another name for CancelReserve, so it shows the same button.
        /// </summary>
        ReserveCancel = CancelReserve,
        Reset,
        ReturnToMainMenu,
        SwitchInFun,
        SkipUpload,
    }
}
