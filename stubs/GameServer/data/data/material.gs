{"material": {"Content": [
{"Id": "20001", "Parameter": {"Id": "20001", "WeaponType": "步槍", "ParamOptions": []}}
]}}
