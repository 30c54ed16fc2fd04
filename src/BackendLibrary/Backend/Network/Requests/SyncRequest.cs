/*
 * Builds the body of a sync request by writing the current model's state as XML through the
 * inherited Writer, between StartRequest and EndRequest. Generate reads everything from
 * Engine.Instance.Model. When the model is null, only what StartRequest and EndRequest produce is
 * sent. Most sections sit in their own try/catch, so an exception in one section is logged and the
 * later sections are still attempted. The private helpers each write one section, and Generate
 * calls them in a fixed order that sets the element order of the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using Geofence.Plugin;

namespace BackendLibrary.Backend.Network.Requests {
    public class SyncRequest : Request {
        public SyncRequest() : base("sync") { }

        /// <summary>
        /// StartRequest has to run before any Writer call, and EndRequest runs on both branches, so
        /// every request is closed whether or not a model exists.
        /// </summary>
        public override void Generate() {
            StartRequest();
            if (Engine.Instance.Model != null) {
                // Attributes belong to the element opened by StartRequest and must be written
                // before its first child element, so public-id has to stay ahead of the
                // application and device elements.
                Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
                Writer.WriteApplicationElement();
                Writer.WriteDeviceIdentifiersElement();
                Writer.WriteStartElement("texts");
                Writer.WriteAttributeString("version", Engine.Instance.Model.TextsVersion.ToString());
                Writer.WriteEndElement();

                Writer.WriteStartElement("partner-info");
                Writer.WriteAttributeString("version", Engine.Instance.Model.PartnerInfo.Version.ToString());
                Writer.WriteEndElement();

                Writer.WriteStartElement("date");
                // The timestamp is the current UTC time converted by
                // LpDateTime.DateTimeTotalMillis and written as a whole number of milliseconds.
                Writer.WriteAttributeString("timestamp", LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow).ToString());
                Writer.WriteEndElement();

                Writer.WriteStartElement("points");
                Writer.WriteAttributeString("amount", Engine.Instance.Model.GetPointsAmount().ToString());
                Writer.WriteEndElement();

                Writer.WriteElementString("device-token", Engine.Instance.Model.DeviceToken);

                // Each optional block gets its own try/catch, so a failure in the feature check or
                // the version read drops only that element and is logged under its own message.
                try {
                    if (Engine.Instance.Model.IsFeatureActive("menu")) {
                        Writer.WriteStartElement("menu");
                        Writer.WriteAttributeString("version",
                            Engine.Instance.Model.Menu != null ? Engine.Instance.Model.Menu.Version.ToString() : "1");
                        Writer.WriteEndElement();
                    }
                } catch(Exception ex) {
                    LpLogger.LOG_E("Cant write MenuInfo", ex);
                }


                try {
                    if (Engine.Instance.Model.IsFeatureActive("gift-certificates")) {
                        Writer.WriteStartElement("gift-certificates");
                        Writer.WriteAttributeString("version", Engine.Instance.Model.GiftCertificateVersion.ToString());
                        Writer.WriteEndElement();
                    }
                } catch (Exception ex) {
                    LpLogger.LOG_E("Cant write GiftCertificateVersion", ex);
                }


                try {
                    // Geofences are reported only when a geofencing module is present, using the
                    // version that module holds.
                    if (Engine.GeofencingModule != null) {
                        Writer.WriteStartElement("geofences");
                        Writer.WriteAttributeString("version", Engine.GeofencingModule.Version.ToString());
                        Writer.WriteEndElement();
                    }
                } catch (Exception ex) {
                    LpLogger.LOG_E("Cant write GeofencingModule", ex);
                }


                try {
                    // Both flags must be true, so unsent personal info waits until the model also
                    // asks for user data in sync; the answers come from the PartnerInfo questions.
                    if (Engine.Instance.Model.HasUnsentPersonalInfo &&
                        Engine.Instance.Model.NeedToSendUserDataInSync) {
                        Writer.WriteStartElement("user-entered-personal-info");
                        Writer.WriteQuestions(Engine.Instance.Model.PartnerInfo.Questions);
                        Writer.WriteEndElement();
                    }
                } catch (Exception ex) {
                    LpLogger.LOG_E("Cant write UnsentPersonalInfo", ex);
                }

                try {
                    if (Engine.Instance.Model.IsSubscriptionToPushChanged) {
                        Writer.WriteStartElement("user-changed-subscription-to-push");
                        // bool.ToString yields "True" or "False", and ToLower turns that into
                        // "true" or "false" for the attribute value.
                        Writer.WriteAttributeString("value", Engine.Instance.Model.SubscriptionToPush.ToString().ToLower());
                        Writer.WriteEndElement();
                    }
                } catch (Exception ex) {
                    LpLogger.LOG_E("Cant write IsSubscriptionToPushChanged", ex);
                }

                // This block has no try/catch. Later is filtered out here, so the null that
                // GetFeedbackType returns for Later is never written, while an unlisted enum value
                // throws out of Generate.
                if (Engine.Instance.Model.RateAppOnMarketAnswer != RateAppOnMarketAnswerType.Later) {
                    Writer.WriteStartElement("user-changed-feedback-to-market-about-app-status");
                    Writer.WriteAttributeString("value", GetFeedbackType(Engine.Instance.Model.RateAppOnMarketAnswer));
                    Writer.WriteEndElement();
                }

                //triggers
                if (Engine.Instance.Model.OpenUrlTriggerCardId > 0) {
                    Writer.WriteStartElement("open-url-triggered");
                    Writer.WriteAttributeString("card-id", Engine.Instance.Model.OpenUrlTriggerCardId.ToString());
                    Writer.WriteEndElement();
                }

                // A null Balances list omits the element entirely, while an empty list still
                // writes an empty balances element.
                if (Engine.Instance.Model.Balances != null) {
                    Writer.WriteStartElement("balances");
                    foreach (var balance in Engine.Instance.Model.Balances) {
                        Writer.WriteStartElement("balance");
                        Writer.WriteAttributeString("id", balance.Id.ToString());
                        Writer.WriteAttributeString("value", balance.Value.ToString());
                        Writer.WriteEndElement();
                    }
                    Writer.WriteEndElement();
                }

                // These calls run in a fixed order: social accounts, likes, posts, feedback,
                // features, sections, coupons, the three loyalty cards, and then the uses. Each
                // self-contained helper logs its own failures.
                WriteSocialAccountsInfo();
                WriteSocialLikesInfo();
                WriteSocialPostsInfo();

                Writer.WriteFeedbackRecordsInfo();

                Writer.WriteFeaturesInfo();

                WriteSectionsElement();

                WriteCouponsElement();

                // The bonus, discount and pay-with-points cards are written one after another
                // through the same writer helper, in that order.
                Writer.WriteLoyaltyCardInformation(Engine.Instance.Model.BonusCard);
                Writer.WriteLoyaltyCardInformation(Engine.Instance.Model.DiscountCard);
                Writer.WriteLoyaltyCardInformation(Engine.Instance.Model.PayWithPointsCard);

                WriteUsesElement();
            }
            EndRequest();
        }

        /// <summary>
        /// The social-networks element is always written, even with no children when all four
        /// accounts are null. The accounts are added in a fixed order: Vkontakte, Facebook, Twitter
        /// and Odnoklassniki.
        /// </summary>
        private void WriteSocialAccountsInfo() {
            try {
                Writer.WriteStartElement("social-networks");
                if (Engine.Instance.Model.VkontakteAccount != null) {
                    Writer.WriteSocialAccountInfo(Engine.Instance.Model.VkontakteAccount);
                }
                if (Engine.Instance.Model.FacebookAccount != null) {
                    Writer.WriteSocialAccountInfo(Engine.Instance.Model.FacebookAccount);
                }
                if (Engine.Instance.Model.TwitterAccount != null) {
                    Writer.WriteSocialAccountInfo(Engine.Instance.Model.TwitterAccount);
                }
                if (Engine.Instance.Model.OdnoklassnikiAccount != null) {
                    Writer.WriteSocialAccountInfo(Engine.Instance.Model.OdnoklassnikiAccount);
                }
                Writer.WriteEndElement();
            }
            catch (Exception ex) {
                LpLogger.LOG_E("Cant write WriteSocialAccountsInfo", ex);
            }
        }

        private void WriteSocialLikesInfo() {
            try {
                // The whole likes element is skipped only when there is no VK account, no Facebook
                // account, no Tripadvisor like and a blank Instagram token. For example, with only
                // InstagramLikes filled and an empty token, nothing is written.
                if (
                    Engine.Instance.Model.VkontakteAccount == null 
                    && Engine.Instance.Model.FacebookAccount == null
                    && Engine.Instance.Model.UserLikeTripadvisor == null
                    && string.IsNullOrWhiteSpace(Engine.Instance.Model.InstagramAccessToken)
                    )
                {
                    return;
                }
                Writer.WriteStartElement("social-networks-likes");
                if (Engine.Instance.Model.UserLikeTripadvisor != null) {
                    Writer.WriteSocialLikeElement("tripadvisor", Engine.Instance.Model.UserLikeTripadvisor.CardId);
                }
                // Only likes whose IsLiked flag is set are reported, each with the network tag
                // "vk" and the liked card id. Unliked entries are dropped.
                if (Engine.Instance.Model.VkontakteAccount != null && Engine.Instance.Model.VkontakteAccount.Likes.Count != 0) {
                    foreach (var like in Engine.Instance.Model.VkontakteAccount.Likes.Where(like => like.IsLiked)) {
                        Writer.WriteSocialLikeElement("vk", like.CardId);
                    }
                }
                // Instagram likes are read from the model's own list rather than from an account
                // object, so a null list is the only guard here.
                if (Engine.Instance.Model.InstagramLikes != null) {
                    foreach (var like in Engine.Instance.Model.InstagramLikes.Where(like => like.IsLiked)) {
                        Writer.WriteSocialLikeElement("instagram", like.CardId);
                    }
                }
                // Facebook likes use the same filter as VK, and each liked card is written with
                // the network tag "fb".
                if (Engine.Instance.Model.FacebookAccount != null && Engine.Instance.Model.FacebookAccount.Likes.Count != 0) {
                    foreach (var like in Engine.Instance.Model.FacebookAccount.Likes.Where(like => like.IsLiked)) {
                        Writer.WriteSocialLikeElement("fb", like.CardId);
                    }
                }
                Writer.WriteEndElement();
            }
            catch (Exception ex) {
                LpLogger.LOG_E("Cant write WriteSocialLikesInfo", ex);
            }
        }

        private void WriteSocialPostsInfo() {
            try {
                // With no posts the element is omitted. A null list makes Count throw, and that
                // exception lands in the catch below and is logged.
                if (Engine.Instance.Model.UserSocialPosts.Count == 0) {
                    return;
                }
                Writer.WriteStartElement("social-networks-posts");
                foreach (SocialPost post in Engine.Instance.Model.UserSocialPosts) {
                    Writer.WriteStartElement("post");
                    Writer.WriteAttributeString("network", post.NetworkName);
                    Writer.WriteAttributeString("timestamp", post.Timestamp.ToString());
                    // The wall text goes out as CDATA inside each post element, after its network
                    // and timestamp attributes.
                    Writer.WriteCData(post.WallText);
                    Writer.WriteEndElement();
                }
                Writer.WriteEndElement();
            }
            catch (Exception ex) {
                LpLogger.LOG_E("Cant write WriteSocialPostsInfo", ex);
            }
        }

        /// <summary>
        /// Maps the rate-app answer to its wire value: Agree becomes "agree" and DoNotDisturb
        /// becomes "do-not-disturb". Later gives null, and any other value throws.
        /// </summary>
        string GetFeedbackType(RateAppOnMarketAnswerType type) {
            switch (type) {
                case RateAppOnMarketAnswerType.Agree:
                    return "agree";
                case RateAppOnMarketAnswerType.DoNotDisturb:
                    return "do-not-disturb";
                case RateAppOnMarketAnswerType.Later:
                    return null;
                default:
                    throw new Exception("Unknown feedback type " + type);
            }
        }

        /// <summary>
        /// The sections element, with its wp-fixed-section-id attribute, is always written. Each
        /// section has its own try/catch, so an error on one section is logged with that section's
        /// id and the loop moves on to the next.
        /// </summary>
        private void WriteSectionsElement() {
            try {
                Writer.WriteStartElement("sections");
                Writer.WriteAttributeString("wp-fixed-section-id", Engine.Instance.Model.WindowsPhoneFixedSectionId.ToString());
                foreach (var section in Engine.Instance.Model.Sections) {
                    try {
                        Writer.WriteStartElement("section");
                        Writer.WriteAttributeString("id", section.Id.ToString());
                        Writer.WriteAttributeString("version", section.Version.ToString());
                        Writer.WriteAttributeString("priority", section.Priority.ToString());
                        // Anything that is not a ParentSection is reported as "child". The
                        // parent-section-id attribute is added only when the object really is a
                        // ChildSection.
                        Writer.WriteAttributeString("type", section is ParentSection ? "parent" : "child");
                        if (section is ChildSection) {
                            Writer.WriteAttributeString("parent-section-id", (section as ChildSection).ParentId.ToString());
                        }
                        // The header text is written as CDATA after all the attributes, because no
                        // attribute may follow element content.
                        Writer.WriteCData(section.HeaderText);
                        Writer.WriteEndElement();
                    } catch(Exception ex) {
                        LpLogger.LOG_E("Cant write section element: " + section.Id, ex);
                    }

                }
                Writer.WriteEndElement();
            } catch ( Exception ex ) {
                LpLogger.LOG_E("Cant write WriteSectionsElement", ex); 
            }
        }

        /// <summary>
        /// Hidden cards are written before shown cards, each group in its own child element, inside
        /// one coupons element.
        /// </summary>
        private void WriteCouponsElement() {
            try {
                Writer.WriteStartElement("coupons");
                Writer.WriteStartElement("hidden");
                foreach (var card in Engine.Instance.Model.HiddenCards) {
                    Writer.WriteCouponInformation(card);
                }
                Writer.WriteEndElement();
                Writer.WriteStartElement("shown");
                foreach (Card card in Engine.Instance.Model.ShownCards) {
                    Writer.WriteCouponInformation(card);
                }
                Writer.WriteEndElement();
                Writer.WriteEndElement();
            }
            catch ( Exception ex ) {
                LpLogger.LOG_E("Cant write WriteCouponsElement", ex); 
            }
        }

        private void WriteUsesElement() {
            try {
                // Copying Pendings into a new list lets the loop run over a snapshot, so changes
                // to the model's collection during writing do not disturb the enumeration.
                List<Pending> pendingList = new List<Pending>(Engine.Instance.Model.Pendings);
                Writer.WriteStartElement("uses");
                foreach (Pending p in pendingList) {
                    Writer.WriteStartElement("use");
                    // A pending type not listed in this switch writes no type attribute, but the
                    // rest of its use element is still written.
                    switch (p.PendingType) {
                        case PendingType.Present:
                            Writer.WriteAttributeString("type", "present");
                            break;
                        case PendingType.BonusCard:
                            Writer.WriteAttributeString("type", "bonuscard");
                            break;
                        case PendingType.DiscountCard:
                            Writer.WriteAttributeString("type", "discountcard");
                            break;
                        case PendingType.PayWithPointsCard:
                            Writer.WriteAttributeString("type", "pay-with-points-card");
                            break;
                    }
                    Writer.WriteAttributeString("card-id", p.CardId.ToString());
                    Writer.WriteAttributeString("timestamp", p.UseTimestamp.ToString());
                    // When the teaspoon-integration feature is active, client-coupon-id is always
                    // sent as "0", whatever the stored value is.
                    Writer.WriteAttributeString("client-coupon-id", Engine.Instance.Model.IsFeatureActive("teaspoon-integration") ? "0" : p.ValidationInfo.ClientCouponId.ToString());
                    Writer.WriteAttributeString("server-id", p.ValidationInfo.ServerId.ToString());
                    Writer.WriteAttributeString("qr-code", p.QRCode);
                    Writer.WriteAttributeString("generation-timestamp", p.ValidationInfo.GenerationTimestamp.ToString());
                    // Amount and multiplier are added only for bonus-card and pay-with-points
                    // uses, and points-spent only for pay-with-points. Present and discount-card
                    // uses carry only the common attributes.
                    switch (p.PendingType) {
                        case PendingType.BonusCard:
                            Writer.WriteAttributeString("amount", p.Amount.ToString());
                            Writer.WriteAttributeString("multiplier", p.Multiplier.ToString());
                            break;
                        case PendingType.PayWithPointsCard:
                            Writer.WriteAttributeString("amount", p.Amount.ToString());
                            Writer.WriteAttributeString("multiplier", p.Multiplier.ToString());
                            Writer.WriteAttributeString("points-spent", p.PointsSpent.ToString());
                            break;
                    }
                    Writer.WriteEndElement();
                }
                Writer.WriteEndElement();
            } catch(Exception ex) {
                // An exception anywhere in the loop is logged once here, and the uses that come
                // after it are not written.
                LpLogger.LOG_E("Cant write WriteUsesElement", ex);
            }
        }
    }
}
