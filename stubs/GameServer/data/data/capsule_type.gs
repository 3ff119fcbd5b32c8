{"capsule_type": {"Content": [
{"Id": "slot1", "Icon": "capsule_1", "MachineGroup": "1", "MachineName": "capsule_1", "MachineID": 1, "VIPLevel": 0, "MachineType": "normal", "Currency": "金幣", "Cost": 1000, "FreeDraw": 1, "FreeDrawCD": 86400, "StartDate": "", "EndDate": ""}
]}}
