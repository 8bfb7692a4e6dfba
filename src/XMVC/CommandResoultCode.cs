namespace XMVC
{
    /// <summary>
    /// Result of a purchase or upgrade (CommandResultVo.Result). UICommand answers with SUCCESS,
    /// COMMAND_RESULT_NOTENOUGHCOIN or COMMAND_RESULT_NOTENOUGHGEM; the other names are the
    /// screens' spellings of the same three results.
    /// </summary>
    public enum CommandResoultCode
    {
        SUCCESS,
        COMMAND_RESULT_NOTENOUGHCOIN,
        COMMAND_RESULT_NOTENOUGHGEM,

        Success = SUCCESS,
        SUCCEED = SUCCESS,
        CommonSucess = SUCCESS,

        NO_COIN = COMMAND_RESULT_NOTENOUGHCOIN,
        NOT_ENOUGH_COIN = COMMAND_RESULT_NOTENOUGHCOIN,
        DenCoin = COMMAND_RESULT_NOTENOUGHCOIN,
        NotCoinNumber = COMMAND_RESULT_NOTENOUGHCOIN,
        BuyMoneyNotEnough = COMMAND_RESULT_NOTENOUGHCOIN,
        // Main sends the player to the coin page of the mall (MallInfo ID 1).
        NO_MONEY = COMMAND_RESULT_NOTENOUGHCOIN,

        NO_GEM = COMMAND_RESULT_NOTENOUGHGEM,
        NOT_ENOUGH_GEM = COMMAND_RESULT_NOTENOUGHGEM,
        DenGem = COMMAND_RESULT_NOTENOUGHGEM,
        NotGemNumber = COMMAND_RESULT_NOTENOUGHGEM,
        BuyGemNotEnough = COMMAND_RESULT_NOTENOUGHGEM,
        // Main sends the player to the mall's default page, the gem page.
        NO_PRODUCT = COMMAND_RESULT_NOTENOUGHGEM,
    }
}
