/*
 * Handles network commands: leaderboard requests, sign-in, connect, disconnect and real-money
 * purchases. Requests go out only while connected, and a connection is attempted only when not
 * connected. A purchase turns an item id into a GoodsVO whose Id is the id plus 4 and hands it to
 * the static BuyByRMB handler. BuyByRMBCallback subtracts 4 again to decide what to grant, then
 * saves and sends EventBuyByRMBResult. Negative ids are goods built here; all other ids come from
 * MallDB.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using XSocketClient;

namespace XMVC
{
    public class ServerCommand : Notifier, ICommand
    {
        /// <summary>
        /// Hook set from outside that receives the goods and a callback. The callback grants the
        /// goods only when its return code is 0.
        /// </summary>
        public delegate void BuyByRMBFunction(GoodsVO vo,XUtility.CustomerAction<int,string,string> callback);
        public static BuyByRMBFunction BuyByRMB;
        public void Execute(INotification notification)
        {
            switch (notification.Name)
            {
                case Events.CommandGetRank:
                    if (NetworkFacade.Connected)
                    {
                        // Body must hold a RankType, which is sent as a short type code.
                        RankType rankType = (RankType)notification.Body;
                        NetworkFacade.GetRank((short)rankType);
                    }
                    break;
                case Events.CommandSignin:
                    if (NetworkFacade.Connected)
                    {
                        NetworkFacade.SignIn();
                    }
                    break;
                case Events.CommandGetSignin:
                    if (NetworkFacade.Connected)
                    {
                        NetworkFacade.GetSignInfo();
                    }
                    break;
                case Events.CommandConnectServer:
                    if (!NetworkFacade.Connected)
                    {
                        ServerProxy serverProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyServer) as ServerProxy;
                        // The server proxy's update hook is started before connecting. A
                        // successful connection then makes ServerProxy register and log in.
                        serverProxy.Start();
                        // The server address ships as a setting: "ip:port" in Config/Server.
                        string[] address = XUtility.ResourceWraper.LoadText("Config/Server").Trim().Split(':');
                        string host = address[0];
                        if (notification.Body != null)
                        {
                            // A string body replaces the host, but the port always comes from the
                            // config file; int.Parse throws if the port is not a number.
                            host = (string)notification.Body;
                        }
                        NetworkFacade.Contect(host, int.Parse(address[1]));
                    }
                    break;
                case Events.CommandBuyByRMB:
                    {
                        int id = (int)notification.Body;
                        XDB.Mall df;
                        // The three negative ids are goods with fixed names and Money values, not
                        // looked up in MallDB.
                        if (id == -1)
                        {
                            df = new XDB.Mall() { Name = "Scene", ID = id, Money = 6 };
                        }
                        else if (id == -2)
                        {
                            df = new XDB.Mall() { Name = "Revival", ID = id, Money = 2 };
                        }
                        else if (id == -3)
                        {
                            PlayerInfoProxy playerInfoProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo) as PlayerInfoProxy;

                            if (playerInfoProxy.BuyGiftBag)
                                return;

                            // The gift-bag flag is set and stored before any payment result, so
                            // every later -3 request returns at the check above.
                            playerInfoProxy.BuyGiftBag = true;
                            XUtility.XPlayerPrefs.SetInt("BuyGiftBag", 1);
                            df = new XDB.Mall() { Name = "GiftBag", ID = id, Money = 1 };
                        }
                        else
                        {
                            // A missing MallDB row leaves df null, and the request ends without a
                            // purchase.
                            df = XDB.DBFacade.Instance.MallDB.Get(id);
                        }

                        if (df != null)
                        {
                            if (BuyByRMB != null)
                            {
                                if (id == -3)
                                {
                                    // The shift by 4 maps built-in goods to 1 to 3 and catalog ids
                                    // to 4 and up, so -3 becomes "1" and catalog id 10 becomes
                                    // "14".
                                    BuyByRMB(new GoodsVO
                                    {
                                        Name = df.Name,
                                        Id = "" + (df.ID + 4),
                                        Price = 0.1f,
                                        Num = 1,
                                        PlayerId = ServerProxy.PlayerId
                                    }, BuyByRMBCallback);
                                }
                                else
                                {
                                    BuyByRMB(new GoodsVO
                                    {
                                        Name = df.Name,
                                        Id = "" + (df.ID + 4),
                                        Price = df.Money,
                                        Num = 1,
                                        PlayerId = ServerProxy.PlayerId
                                    }, BuyByRMBCallback);
                                }
                            }
                            else
                            {
                                // With no payment handler set, the purchase completes at once
                                // through the callback with code 0.
                                BuyByRMBCallback(0, "", "" + (df.ID + 4));
                            }
                        }
                    }
                    
                    break;
                case Events.CommandDisConnectServer:
                    XSocketClient.NetworkFacade.DisConnect();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Grants goods only for return code 0. goodsId is parsed and shifted down by 4, so "3"
        /// gives -1. A negative result builds a bare Mall with that id, and Convert.ToInt32 throws
        /// on text that is not a number.
        /// </summary>
        private void BuyByRMBCallback(int returnCode, string msg, string goodsId)
        {
            if (returnCode == 0)
            {
                int Id = System.Convert.ToInt32(goodsId);
                Id -= 4;
                XDB.Mall df;
                if (Id < 0)
                {
                    df = new XDB.Mall();
                    df.ID = Id;
                }
                else
                {
                    df = XDB.DBFacade.Instance.MallDB.Get(Id);
                }
                if (df != null)
                {
                    PlayerInfoProxy playerInfoProxy = (PlayerInfoProxy)XApplication.GetInstance().RetrieveProxy(XApplication.ProxyPlayerInfo);
                    if (Id == -1)//购买场景
                    {
                        // Gives 2 of each item kind numbered from ColdDecFire up to ThunderCherry,
                        // both included, and then marks the scene as bought.
                        for (int i = TargetKind.ColdDecFire; i <= TargetKind.ThunderCherry; i++)
                        {
                            playerInfoProxy.UpdateItem(i, 2);
                        }
                        SceneProxy sceneProxy = XApplication.GetInstance().RetrieveProxy(XApplication.ProxyScene) as SceneProxy;
                        sceneProxy.BuyScene();
                    }
                    else if (Id == -2)//满血复活
                    {
                        playerInfoProxy.Relive();
                    }
                    else if (Id == -3)//限时礼包
                    {
                        playerInfoProxy.UpdateItem(TargetKind.Coin, 1000);
                        playerInfoProxy.UpdateItem(TargetKind.Soul1, 10);
                        playerInfoProxy.UpdateItem(TargetKind.Soul2, 1);
                        playerInfoProxy.UseBuff(311, false);
                        
                    }
                    else
                    {
                        // Catalog goods grant SellNumber of the row's ResourseID.
                        playerInfoProxy.UpdateItem(df.ResourseID, df.SellNumber);
                    }
                    // Every granted purchase is saved and SaveAll runs before EventBuyByRMBResult
                    // reports the shifted-back id.
                    playerInfoProxy.Save();
                    XUtility.XPlayerPrefs.SaveAll();
                    XApplication.GetInstance().SendNotification(Events.EventBuyByRMBResult,Id);
                }
            }
        }
    }
}
