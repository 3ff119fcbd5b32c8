{
 "lang_en_us": {
  "languageCode": "en_us",
  "info": "stand-in server text",
  "data": [
   {
    "key": "小提示/001",
    "value": "Daily missions give rewards."
   },
   {
    "key": "小提示/002",
    "value": "Upgrading a weapon raises its fire power."
   },
   {
    "key": "小提示/003",
    "value": "Sweep tickets clear a finished stage at once."
   },
   {
    "key": "err/C0004",
    "value": "Cannot connect to the server."
   },
   {
    "key": "err/C0005",
    "value": "Login failed."
   },
   {
    "key": "err/C0006",
    "value": "Could not load the player data."
   },
   {
    "key": "err/E0001",
    "value": "The request failed."
   },
   {
    "key": "err/E0014",
    "value": "Not enough money."
   },
   {
    "key": "err/E0047",
    "value": "That name is not allowed."
   },
   {
    "key": "err/E0146",
    "value": "No rename ticket left."
   },
   {
    "key": "獲星條件/clear",
    "value": "Clear the stage"
   },
   {
    "key": "獲星條件/death",
    "value": "Die at most {0} times"
   },
   {
    "key": "獲星條件/hp",
    "value": "Keep at least {0}% health"
   }
  ]
 }
}